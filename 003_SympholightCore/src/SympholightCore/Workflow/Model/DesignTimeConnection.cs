using System;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Scripting.Compatibility;

namespace SympholightCore.Workflow.Model;

/// <summary>
///   A design-time link between two ports of two blocks
/// </summary>
public sealed class DesignTimeConnection : WorkflowConnection<IDesignTimePort>, IDesignTimeConnection
{
	public static readonly ProPhotoColor DefaultColor = ProPhotoColors.Black;
	private ProPhotoColor color;
	private readonly Guid signalFlagId;

	/// <summary>
	///   Initializes a new instance of the DesignTimeConnection class with signal flag ID set to Guid.Empty (for old BC laser)
	/// </summary>
	public DesignTimeConnection(IDesignTimePort inPort, IDesignTimePort outPort)
		: this(inPort, outPort, System.Guid.Empty)
	{
	}

	/// <summary>
	///   Initializes a new instance of the DesignTimeConnection class.
	/// </summary>
	public DesignTimeConnection(IDesignTimePort inPort, IDesignTimePort outPort, Guid signalFlagId)
		: base(inPort, outPort)
	{
		// Direction is a flag set, so a port marked both In and Out passes either check.
		if ((inPort.PortDescriptor.Direction & PortDirection.In) == 0)
		{
			throw new ArgumentException("");
		}

		if ((outPort.PortDescriptor.Direction & PortDirection.Out) == 0)
		{
			throw new ArgumentException("");
		}

		// Each connection gets its own color, built from the default components. The setter raises
		// ColorChanged during construction, before any handler can be attached.
		this.Color = new ProPhotoColor(DefaultColor.R, DefaultColor.G, DefaultColor.B, DefaultColor.A);
		this.signalFlagId = signalFlagId;
	}

	public Guid SignalFlagId => this.signalFlagId;

	public ProPhotoColor Color
	{
		get
		{
			return this.color;
		}
		set
		{
			ProPhotoColor oldValue = this.color;
			this.color = value;
			// ColorChanged fires on every assignment, including when the new color equals the old
			// one.
			this.ColorChanged?.Invoke(this, new ValueChangedEventArgs<ProPhotoColor>(oldValue, this.color));
		}
	}

	public event EventHandler<ValueChangedEventArgs<ProPhotoColor>> ColorChanged;
}
