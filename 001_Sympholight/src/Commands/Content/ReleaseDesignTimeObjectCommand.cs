/*
 * Releases a design-time object as an undoable command. Before releasing, execution walks the
 * objects reachable through object-reference and object-reference collection properties and saves
 * each one in persistent form. It then releases only the root and runs Cleanup on both the
 * design-time and runtime content. Undo, if the root can no longer be found, reads the saved
 * objects back with a reader created on first use and resolves pending properties. It then adds a
 * reference to the root and releases each object it read.
 */
using Torverex.Content.Model;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Sympholight.Commands.Content
{
	public class ReleaseDesignTimeObjectCommand : AbstractCommand
	{
		private readonly DesignTimeContent designTimeContent;
		private readonly RuntimeContent runtimeContent;
		private readonly Guid id;
		private readonly ContentClass referenceTreeFilter;
		private PersistentModelReader modelReader;
		/// <summary>
		/// Created on first use from the design-time content and a copy of the runtime's registered
		/// types, then reused by later undos.
		/// </summary>
		private PersistentModelReader ModelReader => modelReader ?? (modelReader = new PersistentModelReader(designTimeContent, new List<ContentObjectType>(runtimeContent.RegisteredTypes)));
		/// <summary>
		/// One entry per object gathered, in visit order, with the root first unless the filter
		/// excludes it.
		/// </summary>
		private PersistentContentObject[] removedPersistentObjects;
		public ReleaseDesignTimeObjectCommand(DesignTimeContent content, RuntimeContent runtimeContent, Guid id, CommandManager.FocusDelegate focus, ContentClass referenceTreeFilter = null)
			: base(focus)
		{
			designTimeContent = content;
			this.runtimeContent = runtimeContent;
			this.id = id;
			this.referenceTreeFilter = referenceTreeFilter;
		}
		protected override void ExecuteCore()
		{
			DesignTimeContentObject contentObject = designTimeContent.Find(id);
			List<DesignTimeContentObject> objectsToRelease = new List<DesignTimeContentObject>();
			GatherObjectsToRelease(contentObject, ref objectsToRelease);
			if (contentObject != null)
			{
				removedPersistentObjects = new SympholightCore.ShowManagement.Persistence.ContentModel.PersistentContentObject[objectsToRelease.Count];
				for (int i = 0; i < objectsToRelease.Count; i++)
				{
					removedPersistentObjects[i] = PersistentModelWriter.GetPersistentObject(objectsToRelease[i]);
				}
				// Only the root is released; the two Cleanup calls follow on the design-time and
				// runtime content.
				contentObject.Release();
				designTimeContent.Cleanup();
				runtimeContent.Cleanup();
			}
		}
		protected override void UnExecuteCore()
		{
			DesignTimeContentObject contentObject = designTimeContent.Find(id);
			List<DesignTimeContentObject> list = new List<DesignTimeContentObject>();
			// If the root still exists, nothing is read back, and undo only adds a reference to
			// it.
			if (contentObject == null)
			{
				if (removedPersistentObjects != null)
				{
					var array = removedPersistentObjects;
					foreach (var item in array)
					{
						ModelReader.ReadContentObject(item, out contentObject);
						list.Add(contentObject);
					}
					// Called once, after every saved object has been read.
					ModelReader.ResolvePendingProperties();
				}
				contentObject = designTimeContent.Find(id);
			}
			// The root gets a reference first; the objects read back are then released one by one.
			contentObject.AddReference();
			foreach (DesignTimeContentObject item2 in list)
			{
				item2.Release();
			}
		}
		protected override bool CoreCanExecute()
		{
			return designTimeContent.Find(id) != null;
		}
		/// <summary>
		/// Undo is always reported as possible.
		/// </summary>
		protected override bool CoreCanUnExecute() => true;
		/// <summary>
		/// Depth-first walk; the history list doubles as the visited set, so shared objects and
		/// cycles are visited once, and objects whose class is a kind of the filter are not
		/// entered.
		/// </summary>
		private void GatherObjectsToRelease(DesignTimeContentObject currentObject, ref List<DesignTimeContentObject> contentObjectHistory)
		{
			if (referenceTreeFilter != null && currentObject.Type.ContentClass.IsKindOf(referenceTreeFilter))
			{
				return;
			}
			if (contentObjectHistory.Contains(currentObject))
			{
				return;
			}
			contentObjectHistory.Add(currentObject);
			foreach (var property in currentObject.Properties)
			{
				if (property is ObjectRefCollectionDesignTimeProperty objectRefCollectionProperty)
				{
					// Each element of a collection property is visited; a single reference is
					// followed only when its value is not null.
					foreach (var value in objectRefCollectionProperty.Value.Elements)
					{
						GatherObjectsToRelease(value, ref contentObjectHistory);
					}
				}
				else if (property.Description is ObjectRefPropertyDescriptor && property.Value != null)
				{
					GatherObjectsToRelease(property.Value as DesignTimeContentObject, ref contentObjectHistory);
				}
			}
		}
	}
}
