using System;
using System.IO;
using SympholightCore.ActionPad;
using Torverex.Base;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Xunit;

namespace Sympholight.Tests.Http
{
    /// <summary>
    /// A running ActionPad passes what its controls publish up to their tab, and what its tabs
    /// publish into the pad's settings, which the browser reads.
    /// </summary>
    public class ActionPadRuntimeTests
    {
        private readonly DesignTimeContent design = new DesignTimeContent("Show");
        private readonly EngineCore engine;

        public ActionPadRuntimeTests()
        {
            SympholightInitialization.Initialize();
            engine = new EngineCore(design);
            new ActionPadLibrary(design, engine.RuntimeContent, Path.GetTempPath());
        }

        [Fact]
        public void ALabelsNewTextReplacesItsEntryInTheTabAndTheTabsTextReachesThePadsSettings()
        {
            var label = design.CreateObject(ApLabel.Type);
            label.SetPropertyValue(ApBasic.PropertyId, "Label1");
            label.SetPropertyValue(ApBasic.PropertyParentId, "Tab1");
            label.SetPropertyValue(ApLabel.PropertyText, "Hall");
            var other = design.CreateObject(ApLabel.Type);
            other.SetPropertyValue(ApBasic.PropertyId, "Label2");
            other.SetPropertyValue(ApLabel.PropertyText, "Foyer");
            var tab = design.CreateObject(ApTab.Type);
            tab.SetPropertyValue(ApBasic.PropertyId, "Tab1");
            tab.SetPropertyValue(ApTab.PropertyChildItems, new CollectionPropertyValue<DesignTimeContentObject>(new[] { label, other }));
            var pad = design.CreateObject(ApContent.Type);
            pad.SetPropertyValue(ApContent.PropertyItems, new CollectionPropertyValue<DesignTimeContentObject>(new[] { tab }));

            var padObject = engine.RuntimeContent.GetInstance(pad.ID, true);
            var tabObject = (ApTabImpl)engine.RuntimeContent.GetInstance(tab.ID, true);
            var labelObject = engine.RuntimeContent.GetInstance(label.ID, true);

            Assert.Equal(new[] { "Label1", "Label2" }, tabObject.Data.Ids);
            Assert.Contains("\"Text\":\"Hall\"", tabObject.Data.Items[0]);

            labelObject.SetPropertyValue(ApLabel.PropertyText, "Stage");

            // the label keeps its place among the tab's controls
            Assert.Equal(new[] { "Label1", "Label2" }, tabObject.Data.Ids);
            Assert.Contains("\"Text\":\"Stage\"", tabObject.Data.Items[0]);
            Assert.Contains("\"Text\":\"Foyer\"", tabObject.Data.Items[1]);

            // a change of the tab itself republishes it, its controls with it, and the pad takes
            // the tab's own settings (not its controls) into its settings
            tabObject.SetPropertyValue(ApTab.PropertyText, "Lights");
            Assert.Contains("Stage", tabObject.Json);
            var settings = JsonHelper.Deserialize<ApContentData>(padObject.GetPropertyValue(ApContent.PropertySettings));
            Assert.Equal("Tab1", settings.Items[0].ID);
            Assert.Equal("Lights", settings.Items[0].Text);
            Assert.Empty(settings.Items[0].Items);
        }

        [Fact]
        public void AFaderValueFromOutsideIsPublishedApartFromTheDesignedDefault()
        {
            var slider = design.CreateObject(ApSlider.Type);
            slider.SetPropertyValue(ApBasic.PropertyId, "Slider1");
            slider.SetPropertyValue(ApSlider.PropertyFaderValue, 25d);
            var sliderObject = engine.RuntimeContent.GetInstance(slider.ID, true);
            string published = null;
            ((ApImpl)sliderObject).ApScriptContentUpdated += (sender, e) => published = e.Json;

            // as the workflow's fader block sets it
            ((ApSliderImpl)sliderObject).SetExternalValue(80d);

            var data = JsonHelper.Deserialize<ApSliderData>(published);
            Assert.Equal(80d, data.ExternalValue);
            Assert.Equal(25d, data.DefaultValue);
            Assert.Equal("Slider;" + sliderObject.ID + ";FaderValue", data.ActionKey);
            Assert.Equal(80d, sliderObject.GetPropertyValue(ApSlider.PropertyFaderValue));
        }

        [Fact]
        public void JsonThatIsNoDataGivesNothing()
        {
            Assert.Null(JsonHelper.Deserialize<ApBaseData>("{not json"));
            Assert.Null(JsonHelper.Deserialize<ApBaseData>(""));
            Assert.Equal("Tab1", JsonHelper.Deserialize<ApBaseData>(JsonHelper.Serialize(new ApTabData { ID = "Tab1" })).ID);
        }
    }
}
