/*
 * Gives shared block data type instances under a Singleton field for bit arrays, media library
 * image items, time-value pair arrays, dates, enums and GUID-description pairs. It also defines a
 * property descriptor for content objects. Each Singleton is a static readonly field, so it is
 * assigned once per holder type and then reused.
 */
using System;
using System.Collections;
using Torverex.Base.Data;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.ScriptingSupport.DesignTime
{
    internal static class BitmaskDataType
	{
		public static readonly BlockDataType<BitArray> Singleton = BitArrayBlockDataType.Instance;
	}

	internal static class MediaDataType
	{
		public static readonly BlockDataType<MediaLibraryImageItem> Singleton = MediaLibraryImageItemBlockDataType.Instance;
	}

	internal static class TimeValueArrayDataType
	{
		public static readonly BlockDataType<TimeValuePair[]> Singleton = TimeValuePairArrayBlockDataType.Instance;
	}

	internal sealed class BlockPropertyDescriptor_ContentObject : BlockPropertyDescriptor<DesignTimeContentObject, RuntimeContentObject>
	{
		readonly DataType_ContentObject _type;

		/// <summary>
		/// Also keeps the same type object passed to the base constructor, so Type returns it as
		/// DataType_ContentObject without a cast.
		/// </summary>
		public BlockPropertyDescriptor_ContentObject(string name, string displayName, DataType_ContentObject type, WorkflowPropertyAccess access, string description, string defaultDisplayEditorName)
		  : base(name, displayName, type, null, access, description, defaultDisplayEditorName, Array.Empty<IBlockDataType>())
		{
			_type = type;
		}

		public DataType_ContentObject Type => _type;
	}

	internal static class DateTimeDataType
	{
		public static readonly BlockDataType<DateTime> Singleton = DateTimeBlockDataType.Instance;
	}

	internal static class EnumDataType<T> where T : struct, IConvertible
	{
		/// <summary>
		/// Each closed type EnumDataType&lt;T&gt; has its own field, so every enum type T gets its
		/// own Singleton.
		/// </summary>
		public static readonly BlockDataType<T> Singleton = EnumBlockDataType<T>.Instance;
	}

	internal static class GuidDataType
	{
		public static readonly BlockDataType<GuidDescriptionPair> Singleton = GuidDescriptionPairBlockDataType.Instance;
	}
}
