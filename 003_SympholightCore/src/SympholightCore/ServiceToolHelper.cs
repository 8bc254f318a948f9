using System.Net.Http;
using System.Web;
using Torverex.Contracts.Licensing;
using Torverex.Dali;
using log4net;

namespace SympholightCore
{
}
