using Torverex.Contracts.Utils;
using Torverex.Sympholight.Engine.Management;
using SympholightCore.Extensions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Http.ExceptionHandling;
using System.Web.UI;
using Autofac;
using Torverex.Contracts.Config;
using Torverex.Contracts.Licensing;
using Torverex.Dali.Device;
using Torverex.Devices.Internal;
using SympholightCore.AppConfiguration.ServicesTool;
using SympholightCore.Presentation;
using SympholightCore.Utils;
using SympholightCore.WebUpdate.ServicesTool;
using SympholightWebApi.Filters;
using SympholightWebApi.Handler;
using SympholightWebApi.Utils;
using SympholightWebApi.WebRoot.Config;
using SympholightWebApi.WebRoot.DALI;
using Telerik.Web.UI;

namespace SympholightWebApi.WebRoot
{
    /// <summary>
    /// Web Forms page for setup; as shown it adds no members to System.Web.UI.Page, so its
    /// behaviour comes from the page base class alone.
    /// </summary>
    public class Setup : System.Web.UI.Page
    {
    }
}
