using System;
using System.CodeDom.Compiler;
using System.IO;
using SympholightCore.ActionPad;
using Torverex.Base;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.Scripting.Compatibility;
using Xunit;

namespace Sympholight.Tests.ActionPad
{
    /// <summary>
    /// A user script finds an ActionPad control of the show by its identifier (the show's content
    /// handed to the scripting assembly) and drives it through its wrapper.
    /// </summary>
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public class ScriptAccessTests
    {
        private const string Script = @"
public class Pad
{
    public static string Paint()
    {
        var picker = (Scripting.ActionPadColorPickerControl)Scripting.ContentObjectAccessor.GetObject(""Picker1"");
        picker.Color = new Torverex.Scripting.Compatibility.ProPhotoColor(0f, 0f, 1f, 1f);
        return picker.ID + "" on "" + picker.ParentID;
    }

    public static string FirstItem()
    {
        var pad = (Scripting.ActionPad)Scripting.ContentObjectAccessor.GetObject(""Pad1"");
        var tab = (Scripting.ActionPadTabControl)pad.Items[0];
        return ((Scripting.ActionPadColorPickerControl)tab.ChildItems[0]).ID;
    }
}";

        [Fact]
        public void AScriptFindsAColorPickerByItsIdentifierOrOnItsPadsTabAndSetsItsColor()
        {
            SympholightInitialization.Initialize();
            var design = new DesignTimeContent("Show");
            var engine = new EngineCore(design);
            new ActionPadLibrary(design, engine.RuntimeContent, Path.GetTempPath());
            var picker = design.CreateObject(ApColorPicker.Type);
            picker.SetPropertyValue(BaseContentClass.PropertyIdentifier, "Picker1");
            picker.SetPropertyValue(ApBasic.PropertyId, "p1");
            picker.SetPropertyValue(ApBasic.PropertyParentId, "tab1");
            var tab = design.CreateObject(ApTab.Type);
            tab.SetPropertyValue(ApTab.PropertyChildItems, new CollectionPropertyValue<DesignTimeContentObject>(new[] { picker }));
            var pad = design.CreateObject(ApContent.Type);
            pad.SetPropertyValue(BaseContentClass.PropertyIdentifier, "Pad1");
            pad.SetPropertyValue(ApContent.PropertyItems, new CollectionPropertyValue<DesignTimeContentObject>(new[] { tab }));
            var parameters = new CompilerParameters(new[] { "System.dll", typeof(Scripting.ContentObjectAccessor).Assembly.Location, typeof(ProPhotoColor).Assembly.Location }) { GenerateInMemory = true };
            var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, Script);
            Assert.False(compiled.Errors.HasErrors, compiled.Errors.Count > 0 ? compiled.Errors[0].ToString() : null);

            // What the script manager does when it loads the scripting assembly (the test host
            // shadow-copies each assembly into a folder of its own, so the manager finds none).
            Scripting.ContentObjectAccessor.RuntimeContent = engine.RuntimeContent;
            Scripting.ContentObjectAccessor.DesignTimeContent = design;
            try
            {
                var result = compiled.CompiledAssembly.GetType("Pad").GetMethod("Paint").Invoke(null, null);

                Assert.Equal("p1 on tab1", result);
                Assert.Equal("p1", compiled.CompiledAssembly.GetType("Pad").GetMethod("FirstItem").Invoke(null, null));
                Assert.Equal(new ProPhotoColor(0f, 0f, 1f, 1f), engine.RuntimeContent.GetInstance(picker.ID, true).GetPropertyValue(ApBasicColorPicker.PropertyColor));
            }
            finally
            {
                Scripting.ContentObjectAccessor.RuntimeContent = null;
                Scripting.ContentObjectAccessor.DesignTimeContent = null;
            }
        }

        private const string PressScript = @"
public class Press
{
    public static string Run()
    {
        var button = (Scripting.ActionPadButtonControl)Scripting.ContentObjectAccessor.GetObject(""Button1"");
        var fader = (Scripting.ActionPadFaderControl)Scripting.ContentObjectAccessor.GetObject(""Fader1"");
        button.ButtonText = ""Pressed"";
        fader.FaderValue = fader.RangeMaximum;
        return button.ButtonText + "" "" + fader.FaderValue;
    }
}";

        [Fact]
        public void AScriptSetsAButtonsTextAndAFadersValueThroughTheirWrappers()
        {
            SympholightInitialization.Initialize();
            var design = new DesignTimeContent("Show");
            var engine = new EngineCore(design);
            new ActionPadLibrary(design, engine.RuntimeContent, Path.GetTempPath());
            engine.RuntimeContent.Register(ButtonObjectFactory.GetInstance(null, new NoShows()));
            var button = design.CreateObject(ApButton.Type);
            button.SetPropertyValue(BaseContentClass.PropertyIdentifier, "Button1");
            var fader = design.CreateObject(ApSlider.Type);
            fader.SetPropertyValue(BaseContentClass.PropertyIdentifier, "Fader1");
            fader.SetPropertyValue(ApSlider.PropertyMaxValue, 80d);
            var tab = design.CreateObject(ApTab.Type);
            tab.SetPropertyValue(ApTab.PropertyChildItems, new CollectionPropertyValue<DesignTimeContentObject>(new[] { button, fader }));
            var pad = design.CreateObject(ApContent.Type);
            pad.SetPropertyValue(ApContent.PropertyItems, new CollectionPropertyValue<DesignTimeContentObject>(new[] { tab }));
            var parameters = new CompilerParameters(new[] { "System.dll", typeof(Scripting.ContentObjectAccessor).Assembly.Location, typeof(ProPhotoColor).Assembly.Location }) { GenerateInMemory = true };
            var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, PressScript);
            Assert.False(compiled.Errors.HasErrors, compiled.Errors.Count > 0 ? compiled.Errors[0].ToString() : null);

            Scripting.ContentObjectAccessor.RuntimeContent = engine.RuntimeContent;
            Scripting.ContentObjectAccessor.DesignTimeContent = design;
            try
            {
                Assert.Equal("Pressed 80", compiled.CompiledAssembly.GetType("Press").GetMethod("Run").Invoke(null, null));
                Assert.Equal("Pressed", engine.RuntimeContent.GetInstance(button.ID, true).GetPropertyValue(ApButtonSettings.PropertyText));
                Assert.Equal(80d, engine.RuntimeContent.GetInstance(fader.ID, true).GetPropertyValue(ApSlider.PropertyFaderValue));
            }
            finally
            {
                Scripting.ContentObjectAccessor.RuntimeContent = null;
                Scripting.ContentObjectAccessor.DesignTimeContent = null;
            }
        }
    }
}
