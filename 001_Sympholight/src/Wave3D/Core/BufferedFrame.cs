/*
 * Holds one frame of output: a value buffer for each channel kind (ProPhoto, RGBW, intensity, DALI
 * ballast, DALI input and trace bytes), 2D and 3D channel group data for each kind, and the
 * layout, output time and dimension count. Release hands back only the value buffers, calling
 * Release on each and nulling the field. Clear runs Release and then also drops the layout, group
 * data, time and dimensions, which returns the instance to its freshly constructed state for
 * reuse.
 */
using Torverex.Contracts.Internal.Utils;
using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine.Dali.Engine;
using Torverex.OldRenderEngine.Engine.Channels;
using Torverex.OldRenderEngine.Rendering.Data;
using Torverex.Scripting.Compatibility;

namespace Sympholight.Wave3D.Core
{
    public class BufferedFrame
    {
        public Layout Layout;

        public IValueBuffer<ProPhotoColor> ProPhotoValues;
        public IValueBuffer<RgbwColor> RgbwColorValues;
        public IValueBuffer<HdrIntensity> IntensityValues;
        public IValueBuffer<DaliColor> DaliBallastValues;
        public IValueBuffer<DaliColor> DaliInputValues;
        public IValueBuffer<byte> SymplTraceValues;

        /// <summary>
        /// Group data is dropped only by Clear, so after Release alone a frame still keeps its
        /// group and layout references.
        /// </summary>
        public ChannelGroupData<Vector2D> ProPhotoGroups2D;
        public ChannelGroupData<Vector3D> ProPhotoGroups3D;
        public ChannelGroupData<Vector2D> RgbwColorGroups2D;
        public ChannelGroupData<Vector3D> RgbwColorGroups3D;
        public ChannelGroupData<Vector2D> IntensityGroups2D;
        public ChannelGroupData<Vector3D> IntensityGroups3D;
        public ChannelGroupData<Vector2D> DaliBallastGroups2D;
        public ChannelGroupData<Vector3D> DaliBallastGroups3D;
        public ChannelGroupData<Vector2D> DaliInputGroups2D;
        public ChannelGroupData<Vector3D> DaliInputGroups3D;
        public ChannelGroupData<Vector2D> SymplTraceGroups2D;
        public ChannelGroupData<Vector3D> SymplTraceGroups3D;
        public long OutputTime;
        public int Dimensions;

        public BufferedFrame()
        {
        }

        public void Clear()
        {
            // Release runs first because the buffers must be handed back while their references
            // still exist; nulling the fields first would skip those Release calls.
            Release();
            Layout = null;
            ProPhotoGroups2D = null;
            ProPhotoGroups3D = null;
            RgbwColorGroups2D = null;
            RgbwColorGroups3D = null;
            IntensityGroups2D = null;
            IntensityGroups3D = null;
            DaliBallastGroups2D = null;
            DaliBallastGroups3D = null;
            DaliInputGroups2D = null;
            DaliInputGroups3D = null;
            SymplTraceGroups2D = null;
            SymplTraceGroups3D = null;
            OutputTime = 0;
            Dimensions = 0;
        }

        public void Release()
        {
            // The null-conditional call lets Release run on a frame that was never filled, and a
            // second call does nothing because every field is already null.
            ProPhotoValues?.Release();
            ProPhotoValues = null;
            RgbwColorValues?.Release();
            RgbwColorValues = null;
            IntensityValues?.Release();
            IntensityValues = null;
            DaliBallastValues?.Release();
            DaliBallastValues = null;
            DaliInputValues?.Release();
            DaliInputValues = null;
            SymplTraceValues?.Release();
            SymplTraceValues = null;
        }
    }
}
