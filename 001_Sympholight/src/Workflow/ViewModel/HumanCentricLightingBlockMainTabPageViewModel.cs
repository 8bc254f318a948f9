/*
 * Shows a human-centric lighting block's live-preview settings as an editor tab page and keeps the
 * parent configuration view model in step with them. The constructor copies five settings from the
 * design-time block through the property setters. Each setter acts only when the value really
 * changes: it stores the value, forwards it to the parent, and then raises a change notification.
 * The parent must be stored before any setter runs, because every setter writes to it.
 */
using A;

namespace Sympholight.Workflow.ViewModel
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;

    using Sympholight.Editor.View;
    using SympholightCore.Workflow.Blocks.Misc.Model;

    public class HumanCentricLightingBlockMainTabPageViewModel :
        HumanCentricLightingBlockTabPageBaseViewModel
    {
        /// <summary>
        /// The parent configuration view model, also passed to the base constructor; every accepted
        /// property change is copied onto it.
        /// </summary>
        private readonly HumanCentricLightingBlockConfigurationViewModel parentViewModel;
        private int livePreviewPlayerRoundtripTime;
        private double livePreviewExecutionIntervalTime;
        private bool isDaytimeLoop;
        private DateTime previewStartTime;
        private DateTime previewEndTime;

        public HumanCentricLightingBlockMainTabPageViewModel(HumanCentricLightingBlockConfigurationViewModel parent,
            HumanCentricLightingDesignTimeBlock block,
            string header) : base(parent, header, A.OF.IQ(10970) != A.OF.IQ(10969), A.OF.IQ(10974) != A.OF.IQ(10973))
        {
            // Must stay first: the setter calls below dereference this field, so moving them above
            // it would throw a null reference.
            parentViewModel = parent;
            // The block property value is cast to int, matching the int backing field.
            this.LivePreviewPlayerRoundtripTime = (int)block.GetPropertyValue(HumanCentricLightingBlock.PropertyLivePreviewPlayerRoundtripTime);
            this.LivePreviewExecutionIntervalTime =
                block.GetPropertyValue(HumanCentricLightingBlock.PropertyLivePreviewExecutionIntervalTime)
                ;
            this.IsDaytimeLoop = block.GetPropertyValue(HumanCentricLightingBlock.PropertyIsDaytimeLoop);
            this.PreviewStartTime = block.GetPropertyValue(HumanCentricLightingBlock.PropertyPreviewStartTime);
            this.PreviewEndTime = block.GetPropertyValue(HumanCentricLightingBlock.PropertyPreviewEndTime);
            // Assigned after all five setter calls, so this is the dirty state the page holds once
            // construction ends.
            this.IsDirty = A.OF.IQ(10979) != A.OF.IQ(10978);
        }
        
        public override bool HasLineColor => A.OF.IQ(10959) != A.OF.IQ(10958);

        public int LivePreviewPlayerRoundtripTime
        {
            get => livePreviewPlayerRoundtripTime;
            set
            {
                // Equal values are ignored, so assigning the current value neither writes to the
                // parent nor raises a notification.
                if (livePreviewPlayerRoundtripTime != value)
                {
                    livePreviewPlayerRoundtripTime = value;
                    parentViewModel.LivePreviewPlayerRoundtripTime = livePreviewPlayerRoundtripTime;
                    OnPropertyChanged(A.MF.IQ(63957));
                }
            }
        }


        public double LivePreviewExecutionIntervalTime
        {
            get => livePreviewExecutionIntervalTime;
            set
            {
                // Doubles are compared against a tolerance, not with exact equality: if the
                // difference does not exceed that tolerance, the old value is kept and nothing is
                // forwarded or raised.
                if (Math.Abs(livePreviewExecutionIntervalTime - value) > A.OF.iqe(10962))
                {
                    livePreviewExecutionIntervalTime = value;
                    parentViewModel.LivePreviewExecutionIntervalTime = livePreviewExecutionIntervalTime;
                    OnPropertyChanged(A.MF.IQ(64018));
                }
            }
        }

        public bool IsDaytimeLoop
        {
            get => isDaytimeLoop;
            set
            {
                if (isDaytimeLoop != value)
                {
                    isDaytimeLoop = value;
                    parentViewModel.IsDaytimeLoop = isDaytimeLoop;
                    OnPropertyChanged(A.MF.IQ(64083));
                }
            }
        }

        public DateTime PreviewStartTime
        {
            get => previewStartTime;
            set
            {
                // DateTime equality compares ticks only, so a value with the same ticks but a
                // different Kind counts as unchanged.
                if (previewStartTime != value)
                {
                    previewStartTime = value;
                    parentViewModel.PreviewStartTime = previewStartTime;
                    OnPropertyChanged(A.MF.IQ(64139));
                }
            }
        }

        public DateTime PreviewEndTime
        {
            get => previewEndTime;
            set
            {
                if (previewEndTime != value)
                {
                    previewEndTime = value;
                    parentViewModel.PreviewEndTime = previewEndTime;
                    OnPropertyChanged(A.MF.IQ(64110));
                }
            }
        }
    }
}
