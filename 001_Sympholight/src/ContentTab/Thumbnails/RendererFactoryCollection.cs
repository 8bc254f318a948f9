using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Scripting.Compatibility;
using A;

namespace Sympholight.ContentTab.Thumbnails
{
   /// <summary>
   /// Provides a simple repository of the supported 2D and 3D <see cref="IRendererFactory"/> implementations
   /// per device function class.
   /// </summary>
   internal static class RendererFactoryCollection
   {
       private static readonly Dictionary<IDeviceFunctionClass, Func<int, RendererFactory>> factories2D;
       private static readonly Dictionary<IDeviceFunctionClass, Func<int, RendererFactory>> factories3D;
       static RendererFactoryCollection()
       {
           factories2D = new Dictionary<IDeviceFunctionClass, Func<int, RendererFactory>>();
           factories3D = new Dictionary<IDeviceFunctionClass, Func<int, RendererFactory>>();

           // Each map has one entry per device function class, and Add throws if two factories
           // register the same class.
           factories2D.Add(ColorBitmapProvider.ChannelType, bufferSize => new ColorBitmapProvider(bufferSize));
           factories2D.Add(IntensityRendererFactory2D.SupportedFunctionClass, bufferSize => new IntensityRendererFactory2D(bufferSize));
           factories2D.Add(RgbwFactory.RgbwFuncClass, bufferSize => new RgbwFactory(bufferSize));

           factories3D.Add(Color3DBitmapProvider.ChannelType, bufferSize => new Color3DBitmapProvider(bufferSize));
           factories3D.Add(IntensityRendererFactory3D.SupportedFunctionClass, bufferSize => new IntensityRendererFactory3D(bufferSize));
           factories3D.Add(Rgbw3DFactory.RgbwFuncClass, bufferSize => new Rgbw3DFactory(bufferSize));
       }

       /// <summary>
       /// Gets the 2D and 3D renderer factories for the specified <see cref="IDeviceFunctionClass"/>.
       /// </summary>
       /// <typeparam name="A"></typeparam>
       /// <param name="functionClass">The device function class.</param>
       /// <param name="bufferSize">The maximum buffer size.</param>
       /// <param name="renderer2D">The factory for 2D rendering effects.</param>
       /// <param name="renderer3D">The factory for 3D rendering effects.</param>
       public static void GetFactories<A>(IDeviceFunctionClass functionClass, int bufferSize, out IRendererFactory renderer2D, out IRendererFactory renderer3D)
       {
           // The indexer throws KeyNotFoundException for an unregistered function class. The cast
           // throws InvalidCastException when the factory's value type differs from A.
           renderer2D = (RendererFactory2D<A>) factories2D[functionClass](bufferSize);
           // Every function class therefore needs both a 2D and a 3D factory registered, or this
           // call throws.
           renderer3D = (RendererFactory3D<A>) factories3D[functionClass](bufferSize);
       }
   }

   /// <summary>
   /// A base type for <see cref="IRendererFactory"/> implementations.
   /// </summary>
   internal abstract class RendererFactory : IRendererFactory
   {
       private readonly ContentClass contentClass;

       /// <summary>
       /// The maximum buffer size.
       /// </summary>
       protected readonly int bufferSize;

       private readonly DeviceFunctionClass functionClass;
       private readonly Func<Size2D, ChannelBitmap> bitmapFactory;

       public abstract IEffectRenderer Create(RuntimeContentObject runtimeObject);

       /// <summary>
       /// Initializes a new instance.
       /// </summary>
       /// <param name="bufferSize">The maximum buffer size.</param>
       /// <param name="fnc">The device function class.</param>
       /// <param name="ctc">The content class.</param>
       /// <param name="fcty">The bitmap factory.</param>
       protected RendererFactory(int bufferSize, DeviceFunctionClass fnc, ContentClass ctc, Func<Size2D, ChannelBitmap> fcty)
       {
           this.bufferSize = bufferSize;
           functionClass = fnc;
           contentClass = ctc;
           bitmapFactory = fcty;
       }

       public DeviceFunctionClass FunctionClass => functionClass;

       public Func<Size2D, ChannelBitmap> BitmapFactory => bitmapFactory;

       public bool IsResponsibleFor(ContentObjectType contentType)
       {
           // A match is by kind rather than equality, so content classes derived from the
           // factory's class also qualify.
           return contentType.ContentClass.IsKindOf(contentClass);
       }
   }
}
