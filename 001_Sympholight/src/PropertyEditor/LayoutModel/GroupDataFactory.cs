/*
 * Builds the property grid entries for a LayoutGroup. GetViableTypes limits the factory to that
 * one type. GetProperties picks a 2D or a 3D proxy from the group layout's Dimensions, reflects
 * the public properties of that proxy type, and wraps each one, bound to the proxy instance, in a
 * RoundingPropertyDataAccessor. The undo manager and focus delegate given to the constructor are
 * handed to every proxy it creates.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Sympholight.PropertyEditor.LayoutModel
{
    public class GroupDataFactory : SpecificTypeDataFactory
    {
        #region Fields (2) 

        private readonly ICommandManager _undoRedoManager;
        private readonly CommandManager.FocusDelegate focus;

        #endregion Fields 

        #region Constructors (1) 

        public GroupDataFactory(ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
        {
            _undoRedoManager = undoRedoManager;
            this.focus = focus;
        }

        #endregion Constructors 

        #region Methods (2) 

        // Public Methods (2) 

        public override IEnumerable<Type> GetViableTypes()
        {
            return new[] { typeof(LayoutGroup) };
        }

        public override IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            LayoutGroup group = value as LayoutGroup;
            if (group != null)
            {
                List<IPropertyDataAccessor> properties = new List<IPropertyDataAccessor>();

                // Only exactly 2 takes the 2D path; any other value, such as 3 or 0, falls to the
                // 3D proxy.
                if (group.Layout.Dimensions == 2)
                {
                    // The descriptors come from the proxy type, not from LayoutGroup, so the grid
                    // shows what the proxy exposes.
                    PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(LayoutGroup2DProxy));

                    // Unlike the 3D proxy, the 2D proxy also receives this factory itself.
                    LayoutGroup2DProxy properTiesProx = new LayoutGroup2DProxy(group, _undoRedoManager, focus, this);
                    // All descriptors keep their own read-only flag except "Effects", whose flag
                    // comes from the group instead.
                    for (int i = 0; i < props.Count; i++)
                        if (props[i].Name == "Effects")
                        {
                            // Effects is read-only exactly while group.IsEffectFrameAutoSize is
                            // true.
                            properties.Add(new RoundingPropertyDataAccessor(properTiesProx,
                                props[i], group.IsEffectFrameAutoSize));
                        }
                        else
                            properties.Add(new RoundingPropertyDataAccessor(properTiesProx,
                                props[i], props[i].IsReadOnly));
                }
                else
                {
                    PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(LayoutGroup3DProxy));

                    LayoutGroup3DProxy properTiesProx = new LayoutGroup3DProxy(group, _undoRedoManager, focus);
                    for (int i = 0; i < props.Count; i++)
                        properties.Add(new RoundingPropertyDataAccessor(properTiesProx,
                            props[i], props[i].IsReadOnly));
                }
                return properties;
            }
            // A null value or any non-LayoutGroup value gives null rather than an empty list.
            return null;
        }

        #endregion Methods 
    }
}
