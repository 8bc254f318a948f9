/*
 * Property entry for boolean properties: it offers the strings "True" and "False" as choices and
 * limits the operators to equal and not equal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.Model;
using Sympholight.ActionPad.Controls.StateViewModel;

namespace Sympholight.ActionPad.Controls
{
    internal sealed class BoolPropertyViewModel : PropertyViewModel
    {
        private readonly List<string> _boolStrings;

        public BoolPropertyViewModel(string name, RuntimeProperty runtimeproperty)
            : base(name, runtimeproperty)
        {
            _boolStrings = new List<string>();
            _boolStrings.Add("True");
            _boolStrings.Add("False");
            // The base constructor has already filled in the six default operators, so they are
            // cleared before the two allowed ones are added.
            _ops.Clear();
            _ops.Add(OperatorModes.Eq);
            _ops.Add(OperatorModes.NEq);
        }

        /// <summary>
        /// Has the same name and type as EnumPropertyViewModel.EnumNames, so both expose their
        /// choices the same way.
        /// </summary>
        public ReadOnlyCollection<string> EnumNames
        {
            get { return _boolStrings.AsReadOnly(); }
        }
    }
}
