using System;
using System.IO;
using System.Linq;
using SympholightCore.ActionPad;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using Torverex.Base;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.Scripting.Compatibility;
using Xunit;

namespace Sympholight.Tests.ActionPad
{
    /// <summary>
    /// An ActionPad color picker of a running show, mapped to a color action: the picked color
    /// reaches the mapped object, and scripts drive the picker through its Scripting wrapper.
    /// </summary>
    public class ColorPickerTests
    {
        private static readonly ProPhotoColorPropertyDescriptor ActionColor = new ProPhotoColorPropertyDescriptor(
            ContentClass.PropertyActionColorIdentifier, "Color", ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.Black, null);

        private static readonly ContentClass ActionClass = new ContentClass("TestColorAction", "Test Color Action", "A color action with a color.",
            new ContentObjectPropertyDescriptor[] { ActionColor }, null);

        private static readonly ContentObjectType ActionType = new ContentObjectType("TestColorAction", "TestColorAction", ActionClass);

        private sealed class ActionFactory : ContentObjectFactory
        {
            public ActionFactory() : base(ActionType)
            {
            }

            public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
            {
                return new RuntimeContentObject(owner, ManufacturedType, id, designTimeObjectIdentificator);
            }
        }

        private readonly DesignTimeContent design = new DesignTimeContent("Show");
        private readonly EngineCore engine;
        private readonly ActionPadLibrary library;

        public ColorPickerTests()
        {
            SympholightInitialization.Initialize();
            engine = new EngineCore(design);
            library = new ActionPadLibrary(design, engine.RuntimeContent, Path.GetTempPath());
            engine.RuntimeContent.Register(new ActionFactory());
        }

        private DesignTimeContentObject NewPicker(DesignTimeContentObject action)
        {
            var picker = design.CreateObject(ApColorPicker.Type);
            picker.SetPropertyValue(ApBasic.PropertyId, "Picker1");
            picker.SetPropertyValue(ApAdvanceColorPicker.PropertyMaptoRgb, new ColorActionObject(action));
            return picker;
        }

        [Fact]
        public void APickedColorReachesTheMappedAction()
        {
            var action = design.CreateObject(ActionType);
            var picker = (ApColorPickerImpl)engine.RuntimeContent.GetInstance(NewPicker(action).ID, true);
            var red = new ProPhotoColor(1f, 0f, 0f, 1f);

            Assert.True(picker.IsMapped());
            Assert.Equal(action.ID.ToString(), picker.Data.ActionGuidRgb);

            picker.UpdateColor(red);

            Assert.Equal(red, engine.RuntimeContent.GetInstance(action.ID, true).GetPropertyValue(ActionColor));
        }

        /// <summary>
        /// The colour actions the editor offers for a picker: "None", then the objects whose class
        /// has the colour property a picker writes (not the picker itself).
        /// </summary>
        [Fact]
        public void TheOfferedActionsAreNoneAndTheObjectsWithAColorProperty()
        {
            var action = design.CreateObject(ActionType);
            NewPicker(action);

            var offered = library.ColorActionObjects.ToList();

            Assert.Equal(2, offered.Count);
            Assert.Null(offered[0].Spec);
            Assert.Equal("None", offered[0].ToString());
            Assert.Same(action, offered[1].Spec);
        }

        [Fact]
        public void AScriptSetsThePickersColorAndReadsItsMapping()
        {
            var action = design.CreateObject(ActionType);
            var picker = (ApColorPickerImpl)engine.RuntimeContent.GetInstance(NewPicker(action).ID, true);
            string published = null;
            picker.ApScriptContentUpdated += (sender, e) => published = e.Json;
            var wrapper = new Scripting.ActionPadColorPickerControl(picker);
            var green = new ProPhotoColor(0f, 1f, 0f, 1f);

            wrapper.Color = green;

            Assert.Equal(green, picker.GetPropertyValue(ApBasicColorPicker.PropertyColor));
            Assert.Equal(ApHelper.ConvertProPhotoColorToHtmlString(green), ApHelper.ConvertProPhotoColorToHtmlString(JsonHelper.Deserialize<ApColorPickerData>(published).Default.Color));
            Assert.Same(action, wrapper.MappingTo.Spec);
        }

        [Fact]
        public void AMappingIsSavedAsTheObjectsIdAndFindsItAgainWhenTheShowIsRead()
        {
            var action = design.CreateObject(ActionType);
            var picker = NewPicker(action);
            var saved = (PersistentContentModel)new PersistentModelWriter(design).SaveToPersistentModel();

            var read = new DesignTimeContent("Show");
            Assert.True(new PersistentModelReader(read, new[] { ApColorPicker.Type, ActionType }).LoadFromPersistentModel(saved));

            var mapping = read.Find(picker.ID).GetPropertyValue(ApAdvanceColorPicker.PropertyMaptoRgb);
            Assert.Same(read.Find(action.ID), mapping.Spec);
        }

        [Fact]
        public void AMappedObjectIsHeldUntilThePickerMapsAnotherOne()
        {
            var first = design.CreateObject(ActionType);
            var picker = NewPicker(first);
            int held = first.ReferenceCount;

            picker.SetPropertyValue(ApAdvanceColorPicker.PropertyMaptoRgb, new ColorActionObject(design.CreateObject(ActionType)));

            Assert.Equal(held - 1, first.ReferenceCount);
        }
    }
}
