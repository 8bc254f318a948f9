using System.Net.Http;
using System.Web;
using Torverex.Contracts.Config;
using Torverex.Contracts.Licensing;
using Torverex.Contracts.Services.Feedback;
using Torverex.Dali;
using Torverex.Dali.Device;
using SympholightCore.AppConfiguration.ServicesTool;
using SympholightCore.Extensions;
using SympholightCore.WebUpdate.ServicesTool;
using SympholightCoreContracts.Webserver;
using SympholightLicenceUtilities;
using SympholightWebApi.WebRoot.DALI;
using SympholightWebApi.WebRoot.Config;
using Telerik.Web.UI;
using log4net;

namespace SympholightCore
{
}
