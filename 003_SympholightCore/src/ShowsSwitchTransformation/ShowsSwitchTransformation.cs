/*
 * Holds the show chosen at construction and lets the text template test any show against it; the
 * show list field is not set here and stays null until assigned.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Microsoft.CSharp;

// the text template's generated base: the tree's T4 runtime base
using ShowsSwitchTransformationBase = A.TemplateBase;

namespace ShowsSwitchTransformation {
    partial class ShowsSwitchTransformation : ShowsSwitchTransformationBase {
        private readonly MediaHeader _selectedShow;
        private int _alertClassIndex;
        internal List<MediaHeader> SHOWS;

        internal ShowsSwitchTransformation(MediaHeader selectedShow) {
            _alertClassIndex = 0;
            _selectedShow = selectedShow;
        }

        /// <summary>
        /// Equals is called on the argument, so passing a null show throws.
        /// </summary>
        internal bool IsSelected(MediaHeader show) {
            return show.Equals(_selectedShow);
        }
    }
}
