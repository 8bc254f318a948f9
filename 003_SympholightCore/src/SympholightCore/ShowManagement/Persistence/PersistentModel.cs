/*
 * Abstract base for each model section stored in a show file, read and written by XmlSerializer.
 * The XmlInclude list names the derived model types the serializer can place in a list typed as
 * this base, and the any-attribute and any-element fields catch XML the derived type does not map.
 * Version is a plain serialized attribute, also exposed read-only through the interface.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using SympholightCore.ShowManagement.Persistence.DistributedData;
using SympholightCore.ShowManagement.Persistence.EDmx;
using SympholightCore.ShowManagement.Persistence.SceneModel;
using SympholightCore.ShowManagement.Persistence.RdmModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.WireModel;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using SympholightCore.ShowManagement.Persistence.CooperationModel;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using SympholightCore.ShowManagement.Persistence.ScriptModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using SympholightCore.ShowManagement.Persistence.ShowSettings;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.ShowManagement.Persistence.TriggerModel;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore.ShowManagement.Persistence
{
    /// <summary>
    /// Without an XmlInclude entry, XmlSerializer rejects a derived model that appears where this
    /// base type is declared.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(PersistentDistributedDataStorage))]
	[XmlInclude(typeof(PersistentStreamingAcnModel))]
	[XmlInclude(typeof(PersistentSceneModel))]
	[XmlInclude(typeof(PersistentRdmModel))]
	[XmlInclude(typeof(PersistentContentModel))]
	[XmlInclude(typeof(PersistentWireModel))]
	[XmlInclude(typeof(PersistentSystemModel))]
	[XmlInclude(typeof(PersistentCooperationModel))]
	[XmlInclude(typeof(PersistentLayoutModel))]
	[XmlInclude(typeof(PersistentScriptModel))]
	[XmlInclude(typeof(PersistentTimelineLayoutModel))]
	[XmlInclude(typeof(PersistentShowSettingsContainer))]
	[XmlInclude(typeof(PersistentArtNetModel))]
	[XmlInclude(typeof(PersistentWorkflowModel))]
	[XmlInclude(typeof(PersistentTriggerModel))]
	public abstract class PersistentModel : IPersistentModel
	{
		/// <summary>
		/// Receives any XML attributes the concrete model has no member for;
		/// PersistentShowFile.SaveToXml clears it before writing, so these are not written back.
		/// </summary>
		[XmlAnyAttribute]
		public XmlAttribute[] UnknownAttributes;
		/// <summary>
		/// Holds unmapped child elements the same way, and is likewise cleared before saving.
		/// </summary>
		[XmlAnyElement]
		public XmlElement[] UnknownElements;
		[XmlAttribute]
		public Int32 Version;

		public abstract String ModelDescription
		{
			get;
		}

		/// <summary>
		/// Explicit implementation, so callers using the interface get the serialized Version
		/// field.
		/// </summary>
		Int32 IPersistentModel.Version
		{
			get
			{
				return this.Version;
			}
		}
	}
}
