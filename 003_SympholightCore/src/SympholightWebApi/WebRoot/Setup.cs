/*
 * Declares Setup as an ASP.NET Web Forms page with no members of its own beyond those of Page.
 */
using Torverex.Sympholight.Engine.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.UI;
using Autofac;
using Torverex.Contracts.Licensing;
using SympholightCore.Utils;

namespace SympholightWebApi.WebRoot
{
    public class Setup : System.Web.UI.Page
    {
    }
}
