using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.IO;
using System.Net;
using System.Net.Http;
using SympholightCore.ActionPad;
using SympholightCore.WebTouch;
using Torverex.Base;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.OldRenderEngine.Engine.Core;
using Xunit;

namespace Sympholight.Tests.Http
{
    /// <summary>
    /// WebTouch serves the show's ActionPads to browsers under /webtouch.
    /// </summary>
    public class WebTouchTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "sympholight-webtouch-" + Guid.NewGuid().ToString("N"));
        private readonly DesignTimeContent design;
        private readonly ShowEvents shows = new ShowEvents();
        private readonly EngineCore engine;
        private readonly WebTouchActionPadHandler handler;

        public WebTouchTests()
        {
            Directory.CreateDirectory(root);
            SympholightInitialization.Initialize();
            design = new DesignTimeContent("Show");
            engine = new EngineCore(design);
            // as CoreLifetimeManager makes it: it gives the runtime content the pads and tabs
            new ActionPadLibrary(design, engine.RuntimeContent, root);
            // the button's runtime object only has to hold its values here
            engine.RuntimeContent.Register(new PlainObjectFactory(ApButton.Type));
            // as CoreLifetimeManager.SetupRestApi makes it
            handler = new WebTouchActionPadHandler(engine.RuntimeContent, new MediaManager(Path.Combine(root, "media")), (IShowFileManager)shows.GetTransparentProxy(), root);
        }

        public void Dispose()
        {
            foreach (string folder in new[] { root, root + "-outside" })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        private sealed class PlainObjectFactory : ContentObjectFactory
        {
            public PlainObjectFactory(ContentObjectType type) : base(type)
            {
            }

            public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
            {
                return new RuntimeContentObject(owner, ManufacturedType, id, designTimeObjectIdentificator);
            }
        }

        /// <summary>
        /// The show file manager as WebTouch sees it: its load events and the show's id.
        /// </summary>
        private sealed class ShowEvents : RealProxy
        {
            private readonly Dictionary<string, Delegate> handlers = new Dictionary<string, Delegate>();

            public ShowEvents() : base(typeof(IShowFileManager))
            {
            }

            public Guid ShowId { get; set; }

            public void Raise(string name, EventArgs e)
            {
                handlers.TryGetValue(name, out Delegate handler);
                handler?.DynamicInvoke(this.GetTransparentProxy(), e);
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = null;
                if (call.MethodName.StartsWith("add_", StringComparison.Ordinal))
                {
                    handlers.TryGetValue(call.MethodName.Substring(4), out Delegate handler);
                    handlers[call.MethodName.Substring(4)] = Delegate.Combine(handler, (Delegate)call.Args[0]);
                }
                else if (call.MethodName == "get_ShowId")
                {
                    result = ShowId;
                }
                else
                {
                    return new ReturnMessage(new NotSupportedException(call.MethodName), call);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void TheIdAnsweredIsTheLoadedShowsAndEmptyWhileAShowLoads()
        {
            var server = HttpServerTests.StartServer(handler);
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port) })
                {
                    Assert.Equal(Guid.Empty.ToString(), client.GetStringAsync("/webtouch/api.json?id=current").Result);
                    shows.ShowId = Guid.NewGuid();
                    shows.Raise("FinishLoad", EventArgs.Empty);
                    Assert.Equal(shows.ShowId.ToString(), client.GetStringAsync("/webtouch/api.json?id=current").Result);
                    shows.Raise("PrepareLoad", EventArgs.Empty);
                    Assert.Equal(Guid.Empty.ToString(), client.GetStringAsync("/webtouch/api.json?id=current").Result);
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void TheActivePadAndAControlsSettingsAreServedAndPathsOutsideTheFolderAreNot()
        {
            var inactive = design.CreateObject(ApContent.Type);
            inactive.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Stage");
            var tab = design.CreateObject(ApTab.Type);
            tab.SetPropertyValue(ApBasic.PropertyId, "Tab1");
            tab.SetPropertyValue(ApTab.PropertyText, "Lights");
            var pad = design.CreateObject(ApContent.Type);
            pad.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Lobby");
            pad.SetPropertyValue(ApContent.PropertyActive, true);
            pad.SetPropertyValue(ApContent.PropertyItems, new CollectionPropertyValue<DesignTimeContentObject>(new[] { tab }));
            var button = design.CreateObject(ApButton.Type);
            button.SetPropertyValue(ApBasic.PropertyId, "Button1");
            button.SetPropertyValue(ApBasic.PropertySettings, "<button text=\"Go\"/>");
            var padObject = engine.RuntimeContent.GetInstance(pad.ID, true);
            engine.RuntimeContent.GetInstance(inactive.ID, true);
            engine.RuntimeContent.GetInstance(button.ID, true);
            // the pad's settings hold its tabs
            Assert.Contains("\"Text\":\"Lights\"", padObject.GetPropertyValue(ApContent.PropertySettings));
            string outside = root + "-outside";
            Directory.CreateDirectory(outside);
            File.WriteAllText(Path.Combine(outside, "secret.txt"), "secret");
            Directory.CreateDirectory(Path.Combine(root, "objectmedia"));
            File.WriteAllText(Path.Combine(root, "objectmedia", "logo.txt"), "logo");

            var server = HttpServerTests.StartServer(handler);
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port) })
                {
                    // the active pad's page, whichever order the pads stand in
                    string api = client.GetStringAsync("/webtouch/api.json").Result;
                    Assert.StartsWith("({\"js\":{\"css\":\"{\\\"CssFileCount\\\":2,", api);
                    Assert.Contains("{\\\"File\\\":\\\"Lobby\\\",\\\"Index\\\":1}", api);
                    // the page of the active pad: where its settings are read, and its page
                    string page = Uri.EscapeUriString("{\"SettingsRequest\":\"ActionPad\\/" + padObject.ID + "\\/Settings\",");
                    Assert.Contains("\"ui\":\"" + page, api);

                    // the first active pad named as class;object;property
                    Assert.Equal("ActionPad;" + padObject.ID + ";Settings", client.GetStringAsync("/webtouch/api.json?next_instance=1").Result);
                    // by index: the second pad, and nothing for an index out of range
                    Assert.Contains("\"ui\":\"" + page, client.GetStringAsync("/webtouch/api.json?one_instance=1").Result);
                    Assert.Equal("", client.GetStringAsync("/webtouch/api.json?one_instance=7&next_instance=1").Result);

                    var settings = client.GetAsync("/webtouch/apcomp/Button1.xml").Result;
                    Assert.Equal(HttpStatusCode.OK, settings.StatusCode);
                    Assert.Equal("<button text=\"Go\"/>", settings.Content.ReadAsStringAsync().Result);
                    Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("/webtouch/apcomp/Button2.xml").Result.StatusCode);

                    Assert.Equal("logo", client.GetStringAsync("/webtouch/objectmedia/logo.txt").Result);
                    string escape = "/webtouch/objectmedia/..%5C..%5C" + Path.GetFileName(outside) + "%5Csecret.txt";
                    Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(escape).Result.StatusCode);
                    Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("/webtouch/nothing").Result.StatusCode);
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ThePadsAnswerIsAnObjectWhoseEntriesAreJson()
        {
            var tab = design.CreateObject(ApTab.Type);
            tab.SetPropertyValue(ApBasic.PropertyId, "tab-1");
            tab.SetPropertyValue(ApTab.PropertyText, "Lights");
            var pad = design.CreateObject(ApContent.Type);
            pad.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Lobby");
            pad.SetPropertyValue(ApContent.PropertyActive, true);
            pad.SetPropertyValue(ApContent.PropertyItems, new CollectionPropertyValue<DesignTimeContentObject>(new[] { tab }));
            engine.RuntimeContent.GetInstance(pad.ID, true);

            var server = HttpServerTests.StartServer(handler);
            try
            {
                using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + server.Port) })
                {
                    string api = client.GetStringAsync("/webtouch/api.json").Result;
                    var answer = Newtonsoft.Json.Linq.JObject.Parse(api.Substring(1, api.Length - 2));
                    var css = Newtonsoft.Json.Linq.JObject.Parse((string)answer["js"]["css"]);
                    Assert.Equal("Lobby", (string)css["CssFiles"][0]["File"]);
                    var tabs = Newtonsoft.Json.Linq.JObject.Parse((string)answer["js"]["0"]);
                    Assert.Equal(1, (int)tabs["TabCount"]);
                    Assert.Equal("Lights-tab%2D1|", (string)tabs["Tabs"]);
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
