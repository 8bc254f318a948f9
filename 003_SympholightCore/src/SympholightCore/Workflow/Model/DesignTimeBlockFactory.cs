using System;

namespace SympholightCore.Workflow.Model;

/// <summary>
///   Describes the capabilities of a block factory at design time.
/// </summary>
public abstract class DesignTimeBlockFactory
{
	private readonly IBlockType               manufacturedType;
	private readonly HierarchyElement            visualHierarchy;

	/// <summary>
	///   Gets a value indicating if instances of this type shall create instances of <see cref="IDesignTimeBlockInstance"/>
	/// </summary>
	public abstract bool CreatesInstanceBasedBlocks
	{
		get;
	}

	/// <summary>
	/// Subclasses build the concrete block here. CreatesInstanceBasedBlocks tells callers whether
	/// the result is an instance-based block.
	/// </summary>
	internal abstract IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel designTimeModel, string targetId, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance);

	/// <summary>
	///   Initializes the new DesignTimeBlockFactory object
	/// </summary>
	protected DesignTimeBlockFactory(IBlockType manufacturedType, HierarchyElement visualHierarchy)
	{
		this.manufacturedType = manufacturedType;
		this.visualHierarchy = visualHierarchy;
	}

	/// <summary>
	///   Gets the type of block this <see cref="DesignTimeBlockFactory"/> constructs.
	/// </summary>
	public IBlockType ManufacturedType
	{
		get {return this.manufacturedType;}
	}

	/// <summary>
	///   Gets the baseclass
	/// </summary>
	public HierarchyElement VisualHierarchy
	{
		get {return this.visualHierarchy;}
	}

	/// <summary>
	///   Composes a shared designtime instance name for template-based blocks of a specific layout.
	/// </summary>
	protected static string CreateBlockTargetDisplayName(string layoutName, string blockTargetDisplayName)
	{
		// The name keeps only the text after the last "/" of the target name and puts the layout
		// name in front. For example, ("Main", "a/b/c") gives "Main/c", and ("Main", "c") gives
		// "Main/c".
		string delimiter = "/";
		int delimiterLength = delimiter.Length;
		// Without a "/", LastIndexOf gives -1, so this index becomes 0 and the check below can
		// never be negative. The Contains call decides instead. A trailing "/" leaves an empty
		// short name.
		int lastDelimiterIndex = blockTargetDisplayName.LastIndexOf(delimiter, StringComparison.Ordinal) + delimiterLength;
		string shortBlockTargetDisplayName = lastDelimiterIndex >= 0 && blockTargetDisplayName.Contains(delimiter) ? blockTargetDisplayName.Substring(lastDelimiterIndex) : blockTargetDisplayName;
		return layoutName + delimiter + shortBlockTargetDisplayName;
	}
}
