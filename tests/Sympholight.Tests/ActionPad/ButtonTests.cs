using System.IO;
using SympholightCore.ActionPad;
using Torverex.Base;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Xunit;

namespace Sympholight.Tests.ActionPad
{
    /// <summary>
    /// An ActionPad button of a running show: a press from the page tells the button's listeners,
    /// a press the program sets is published to the page.
    /// </summary>
    public class ButtonTests
    {
        [Fact]
        public void APressFromThePageIsToldAndAPressByTheProgramIsPublished()
        {
            SympholightInitialization.Initialize();
            var design = new DesignTimeContent("Show");
            var engine = new EngineCore(design);
            new ActionPadLibrary(design, engine.RuntimeContent, Path.GetTempPath());
            engine.RuntimeContent.Register(ButtonObjectFactory.GetInstance(null, new NoShows()));
            var button = design.CreateObject(ApButton.Type);
            button.SetPropertyValue(ApBasic.PropertyId, "Button1");

            var buttonObject = (ApButtonImpl)engine.RuntimeContent.GetInstance(button.ID, true);
            int pressed = 0, released = 0;
            string published = null;
            buttonObject.DataChangedOn += (sender, e) => pressed++;
            buttonObject.DataChangedOff += (sender, e) => released++;
            buttonObject.ApScriptContentUpdated += (sender, e) => published = e.Json;

            // as the page's press request sets it: told, not echoed back
            buttonObject.SetPropertyValue(ApButton.PropertyIsPressed, true);
            Assert.Equal(1, pressed);
            Assert.Null(published);

            buttonObject.Method_SetIsPressed(false);
            Assert.Equal(1, released);
            Assert.False(JsonHelper.Deserialize<ApButtonData>(published).IsPressed);
        }
    }
}
