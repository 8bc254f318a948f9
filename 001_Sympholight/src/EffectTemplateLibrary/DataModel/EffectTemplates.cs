/*
 * Keeps two in-memory lists of effect templates, read-only common ones and editable user ones,
 * each loaded from a folder of ".template" XML files. Initialize must run first: it creates the
 * user folder, copies in patch or update files that the user folder lacks, loads user templates
 * while deleting those holding scene content, then loads common templates. Update later picks up
 * user files whose ids are not yet loaded. User templates are tracked by id in a map to their file
 * names, which the add, save and delete methods use to find files. Add and remove fire events, and
 * both lists stay sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;
using Torverex.Contracts.Internal;
using Torverex.Content.Model;
using log4net;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.EffectTemplates;

namespace Sympholight.EffectTemplateLibrary.DataModel
{
	public class EffectTemplates
	{
		/// <summary>
		/// Folder kind passed to every IPathHelper lookup, so the user, common and patch folders
		/// all resolve to their "EffectTemplates" subfolders.
		/// </summary>
		private static readonly string[] _Kind = { "EffectTemplates" };
		private readonly ILog _Log = LogManager.GetLogger("Sympholight", "EffectTemplateLibrary.DataModel.EffectTemplates");
		private readonly string _PathCommon;
		private readonly List<EffectTemplate> _CommonTemplates;
		private readonly RuntimeContent _RuntimeContent;
		private readonly IPathHelper _PathHelper;
		private readonly string _PathUser;
		private readonly List<EffectTemplate> _UserTemplates;
		/// <summary>
		/// Links each user template id to its file name inside _PathUser. Ids act as keys for
		/// duplicate checks, and the values are searched when choosing a fresh file name.
		/// </summary>
		private readonly Dictionary<Guid, string> _TemplateIdToFileNameMap;
		/// <summary>
		/// Cached read-only wrappers; each method that changes a list sets its cache to null, so
		/// the next getter call builds a new wrapper.
		/// </summary>
		private ReadOnlyCollection<EffectTemplate> _CommonTemplatesCollection;
		private ReadOnlyCollection<EffectTemplate> _UserTemplatesCollection;
		private EffectTemplatesEventHandler _EffectTemplateAdded;
		private EffectTemplatesEventHandler _EffectTemplateRemoved;

		public EffectTemplates(RuntimeContent runtimeContent, IPathHelper pathHelper)
		{
			_RuntimeContent = runtimeContent;
			_PathHelper = pathHelper;
			_TemplateIdToFileNameMap = new Dictionary<Guid, string>();

			_CommonTemplates = new List<EffectTemplate>();
			_UserTemplates = new List<EffectTemplate>();
			_PathUser = pathHelper.GetPath(RootPathKind.Data, VersionedPath.Writable, _Kind);
			_PathCommon = pathHelper.GetPath(RootPathKind.Common, VersionedPath.Latest, _Kind);
		}

		public ReadOnlyCollection<EffectTemplate> CommonTemplates
		{
			get { return _CommonTemplatesCollection ?? (_CommonTemplatesCollection = new ReadOnlyCollection<EffectTemplate>(_CommonTemplates)); }
		}

		public ReadOnlyCollection<EffectTemplate> UserTemplates
		{
			get { return _UserTemplatesCollection ?? (_UserTemplatesCollection = new ReadOnlyCollection<EffectTemplate>(_UserTemplates)); }
		}

		public int CommonTemplatesCount
		{
			get { return _CommonTemplates.Count; }
		}

		public int UserTemplatesCount
		{
			get { return _UserTemplates.Count; }
		}

		public event EffectTemplatesEventHandler UserTemplateAdded
		{
			// Lock-free subscribe: combines the handler with a snapshot and retries whenever
			// another thread changed the field between the read and the CompareExchange.
			add
			{
				EffectTemplatesEventHandler eventHandler = _EffectTemplateAdded;
				EffectTemplatesEventHandler initialValue;

				do
				{
					initialValue = eventHandler;
					EffectTemplatesEventHandler value2 = (EffectTemplatesEventHandler)Delegate.Combine(initialValue, value);
					eventHandler = Interlocked.CompareExchange(ref _EffectTemplateAdded, value2, initialValue);
				}
				while (eventHandler != initialValue);
			}
			// Same retry loop as add, with Delegate.Remove, so concurrent unsubscribes are not
			// lost.
			remove
			{
				EffectTemplatesEventHandler eventHandler = _EffectTemplateAdded;
				EffectTemplatesEventHandler initialValue;

				do
				{
					initialValue = eventHandler;
					EffectTemplatesEventHandler value2 = (EffectTemplatesEventHandler)Delegate.Remove(initialValue, value);
					eventHandler = Interlocked.CompareExchange(ref _EffectTemplateAdded, value2, initialValue);
				}
				while (eventHandler != initialValue);
			}
		}

		public event EffectTemplatesEventHandler UserTemplateRemoved
		{
			add
			{
				EffectTemplatesEventHandler eventHandler = _EffectTemplateRemoved;
				EffectTemplatesEventHandler initialValue;

				do
				{
					initialValue = eventHandler;
					EffectTemplatesEventHandler value2 = (EffectTemplatesEventHandler)Delegate.Combine(initialValue, value);
					eventHandler = Interlocked.CompareExchange(ref _EffectTemplateRemoved, value2, initialValue);
				}
				while (eventHandler != initialValue);
			}
			remove
			{
				EffectTemplatesEventHandler eventHandler = _EffectTemplateRemoved;
				EffectTemplatesEventHandler initialValue;

				do
				{
					initialValue = eventHandler;
					EffectTemplatesEventHandler value2 = (EffectTemplatesEventHandler)Delegate.Remove(initialValue, value);
					eventHandler = Interlocked.CompareExchange(ref _EffectTemplateRemoved, value2, initialValue);
				}
				while (eventHandler != initialValue);
			}
		}

		public void Initialize()
		{
			if (!Directory.Exists(_PathUser))
			{
				Directory.CreateDirectory(_PathUser);
			}

			var paths = _PathHelper.GetAllVersionedPaths(RootPathKind.CommonPatchOrUpdate, _Kind);

			// Visits only even indices, and only those with a following element: with 4 paths it
			// visits 0 and 2, with 3 paths only 0.
			for (int index = 0; index < paths.Length - 1; index += 2)
			{
				var newFolder = paths[index];

				if (!Directory.Exists(newFolder))
				{
					continue;
				}

				var newFiles = Directory.EnumerateFiles(newFolder, "*.template");

				foreach (var filePath in newFiles)
				{
					var patchFileName = new FileInfo(filePath).Name;
					var fileName = Path.Combine(_PathUser, patchFileName);

					// A file already in the user folder is never overwritten, so a user's copy
					// wins over a patch file of the same name.
					if (!File.Exists(fileName))
					{
						File.Copy(filePath, fileName);
					}
				}
			}

			var userEffectFiles = Directory.EnumerateFiles(_PathUser, "*.template").ToArray();

			for (int index = 0; index < userEffectFiles.Length; index++)
			{
				var effectFile = userEffectFiles[index];
				var template = LoadTemplate(effectFile, true);

				// Runs before the null check; IsOnlyScene returns false for null, so a file that
				// yields no template is skipped silently and not deleted.
				if (IsOnlyScene(template))
				{
					_Log.InfoFormat("Loading scene template '{0}' is deprecated and not supported anymore, removed...", template.TemplateData.Name);
					// The scene template's file is deleted from disk, so it is gone for good and
					// not only left out of this session.
					File.Delete(effectFile);
				}
				else if (template != null)
				{
					AddUserTemplate(template, new FileInfo(effectFile).Name);
				}
			}

			// The common folder is optional; if it is missing, only user templates are loaded.
			if (Directory.Exists(_PathCommon))
			{
				var commonEffectFiles = Directory.EnumerateFiles(_PathCommon, "*.template");

				foreach (var effectFile in commonEffectFiles)
				{
					var template = LoadTemplate(effectFile, false);

					if (template != null)
					{
						AddCommonTemplate(template);
					}
				}
			}
		}

		/// <summary>
		/// Returns true as soon as any content object in any content model has a type identifier
		/// that maps to a registered type whose class is kind of ContentScene. Identifiers with no
		/// registered match are ignored, and each lookup stops at the first matching identifier.
		/// </summary>
		private bool IsOnlyScene(EffectTemplate template)
		{
			if (template != null)
			{
				foreach (var persistentModel in template.TemplateData.Models)
				{
					if (persistentModel is PersistentContentModel contentModel)
					{
						foreach (var persistentContentObject in contentModel.ContentObjects)
						{
							if (persistentContentObject.Type != null)
							{
								ContentObjectType actualType = null;
								foreach (var registeredType in _RuntimeContent.RegisteredTypes)
								{
									if (registeredType.Identifier == persistentContentObject.Type)
									{
										actualType = registeredType;
										break;
									}
								}

								if (actualType != null &&
								    actualType.ContentClass.IsKindOf(Torverex.Content.Model.Scenes.ContentScene.Class))
								{
									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Adds only user files whose template id is not yet loaded. Templates whose files were
		/// removed from disk stay in the list.
		/// </summary>
		public void Update()
		{
			if (!Directory.Exists(_PathUser))
			{
				Directory.CreateDirectory(_PathUser);
			}

			var templateIds = new HashSet<Guid>();

			foreach (var usertemplate in _UserTemplates)
			{
				templateIds.Add(usertemplate.TemplateId);
			}

			// Despite its name, this enumerates the user folder, not the common one.
			var commonEffectFiles = Directory.EnumerateFiles(_PathUser, "*.template");

			foreach (var effectFile in commonEffectFiles)
			{
				var template = LoadTemplate(effectFile, true);

				if (template != null && !templateIds.Contains(template.TemplateId))
				{
					AddUserTemplate(template, new FileInfo(effectFile).Name);
				}
			}
		}

		public EffectTemplate LoadTemplate(string location, bool isUserTemplate)
		{
			EffectTemplate template = null;
			PersistentEffectTemplate templateData;

			// File will be opened with exclusive access, because this might be necessary to delete the content of a user effect template
			// if for example the fixture of the contained content objects was deleted
			using (FileStream fileStream = new FileStream(location, FileMode.Open, FileAccess.Read, FileShare.None))
			{
				templateData = PersistentEffectTemplate.FromXml(fileStream);
			}

			// A template without models yields null, so callers skip it.
			if (templateData?.Models != null && templateData.Models.Count > 0)
			{
				var bitmapSource = GetIcon(templateData.IconData);
				var templateGuid = templateData.Id;

				// A user template with an empty id gets a new Guid written back to its file, so it
				// keeps the same id on later loads. Common templates keep Guid.Empty, and for them
				// the file is not rewritten.
				if (templateGuid == Guid.Empty && isUserTemplate)
				{
					templateGuid = Guid.NewGuid();
					templateData.Id = templateGuid;

					try
					{
						using (FileStream fileStream = new FileStream(location, FileMode.Create, FileAccess.Write, FileShare.None))
						{
							templateData.SaveToXml(fileStream);
						}
					}
					catch (Exception e)
					{
						// Catch and log exceptions, since the template might be a common one and hence the program wont have write access
						LogManager.GetLogger("Sympholight", "EffectTemplates")
						          .ErrorFormat("{0}:{1}{2}", location, Environment.NewLine, e.Message);
						return null;
					}
				}

				template = new EffectTemplate(templateData, bitmapSource, templateGuid);
			}

			return template;
		}

		/// <summary>
		/// Encodes the icon, when present, into TemplateData before writing. Any failure, in
		/// encoding or writing, is logged by template name and reported as false instead of thrown.
		/// </summary>
		public static bool SaveTemplate(EffectTemplate effectTemplate, string location)
		{
			try
			{
				if (effectTemplate.Icon != null)
				{
					effectTemplate.TemplateData.IconData = EncodeIconDataFromBitmapSource(effectTemplate.Icon);
				}

				using (FileStream fileStream = new FileStream(location, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					effectTemplate.TemplateData.SaveToXml(fileStream);
				}

				return true;
			}
			catch (Exception e)
			{
				LogManager.GetLogger("Sympholight", "EffectTemplates")
				          .ErrorFormat("{0}:{1}{2}", effectTemplate.TemplateData.Name, Environment.NewLine, e.Message);

				return false;
			}
		}

		/// <summary>
		/// Registers the template under a fresh file name and sorts the list. It notifies
		/// subscribers before the file is written, then writes it to the user folder. A template
		/// whose id is already registered is rejected with false and is neither added nor saved.
		/// </summary>
		public bool AddUserTemplate(EffectTemplate effectTemplate)
		{
			//check for duplicate template guid
			if (!_TemplateIdToFileNameMap.ContainsKey(effectTemplate.TemplateId))
			{
				var fileName = GetFreshFileName(effectTemplate);

				_TemplateIdToFileNameMap.Add(effectTemplate.TemplateId, fileName);
				_UserTemplates.Add(effectTemplate);
				// Ordinal comparison sorts by code point, so "Zebra" comes before "apple" because
				// uppercase letters have lower codes.
				_UserTemplates.Sort((a, b) => String.Compare(a.TemplateData.Name, b.TemplateData.Name, StringComparison.Ordinal));
				_UserTemplatesCollection = null;
				NotifyUserTemplateAdded(effectTemplate);

				SaveTemplate(effectTemplate, Path.Combine(_PathUser, fileName));

				return true;
			}
			else
			{
				return false;
			}
		}

		public bool SaveUserTemplate(EffectTemplate effectTemplate)
		{
			if (_TemplateIdToFileNameMap.TryGetValue(effectTemplate.TemplateId, out var filename))
			{
				// A mapped name ending in ".savedTemplate" is written as ".template" instead;
				// other names are used as they are.
				var newFilename = Path.Combine(_PathUser, filename.Replace(".savedTemplate", ".template"));

				return SaveTemplate(effectTemplate, newFilename);
			}

			return false;
		}

		/// <summary>
		/// Deletes the user file, forgets the id mapping and also deletes same-named files in the
		/// patch folders visited by Initialize's loop. It returns true only when a file was
		/// actually deleted and the template was in the list.
		/// </summary>
		public bool DeleteUserTemplate(EffectTemplate effectTemplate)
		{
			var removedFile = false;

			if (_TemplateIdToFileNameMap.TryGetValue(effectTemplate.TemplateId, out var filename))
			{
				// Own file from the user
				removedFile = DeleteFile(Path.Combine(_PathUser, filename));
				// The mapping is removed even if the file could not be deleted, so that id can be
				// added again later.
				_TemplateIdToFileNameMap.Remove(effectTemplate.TemplateId);

				// Also try to delete the templates with this name that came from patches or updates
				var patchOrUpdatePathes = _PathHelper.GetAllVersionedPaths(RootPathKind.CommonPatchOrUpdate, _Kind);

				for (int index = 0; index < patchOrUpdatePathes.Length - 1; index += 2)
				{
					var currentPatchPath = patchOrUpdatePathes[index];

					if (Directory.Exists(currentPatchPath))
					{
						File.Delete(Path.Combine(currentPatchPath, filename));
					}
				}
			}

			var removedFromCollection = _UserTemplates.Remove(effectTemplate);

			if (removedFromCollection)
			{
				_UserTemplatesCollection = null;
				NotifyUserTemplateRemoved(effectTemplate);
			}

			return removedFile && removedFromCollection;
		}

		public Torverex.Content.Model.ContentClass GetContentClass(EffectTemplate template)
		{
			return _RuntimeContent.GetContentClass(template.TemplateData.RootEffectType);
		}

		/// <summary>
		/// Builds "ets_" + RootEffect + ".template" and adds a counter on collisions: with
		/// "ets_X.template" taken it tries "ets_X_1.template", then "ets_X_2.template". Every check
		/// scans all map values.
		/// </summary>
		private string GetFreshFileName(EffectTemplate effectTemplate)
		{
			var filePrefix = "ets_";
			var filePostfix = ".template";
			var fileName = filePrefix + effectTemplate.TemplateData.RootEffect + filePostfix;
			var count = 0;

			while (_TemplateIdToFileNameMap.ContainsValue(fileName))
			{
				count++;
				fileName = filePrefix + effectTemplate.TemplateData.RootEffect + "_" + count + filePostfix;
			}

			return fileName;
		}

		/// <summary>
		/// Common templates are not tracked in the id map and raise no events, so duplicates among
		/// them are kept.
		/// </summary>
		private void AddCommonTemplate(EffectTemplate effectTemplate)
		{
			_CommonTemplates.Add(effectTemplate);
			_CommonTemplates.Sort((a, b) => String.Compare(a.TemplateData.Name, b.TemplateData.Name, StringComparison.Ordinal));
			_CommonTemplatesCollection = null;
		}

		/// <summary>
		/// Used while loading files: it keeps the file's existing name and does not save. A second
		/// file with an id already seen is ignored.
		/// </summary>
		private void AddUserTemplate(EffectTemplate effectTemplate, string fileName)
		{
			//check for duplicate template guid
			if (!_TemplateIdToFileNameMap.ContainsKey(effectTemplate.TemplateId))
			{
				_TemplateIdToFileNameMap.Add(effectTemplate.TemplateId, fileName);
				_UserTemplates.Add(effectTemplate);
				_UserTemplates.Sort((a, b) => String.Compare(a.TemplateData.Name, b.TemplateData.Name, StringComparison.Ordinal));
				_UserTemplatesCollection = null;
				NotifyUserTemplateAdded(effectTemplate);
			}
		}

		/// <summary>
		/// Returns true only if the file existed and Delete succeeded; a null path, a missing file
		/// or any exception gives false.
		/// </summary>
		private static bool DeleteFile(string location)
		{
			//delete if file exists
			var fileDeleted = false;

			if (location != null)
			{
				try
				{
					if (File.Exists(location))
					{
						File.Delete(location);
						fileDeleted = true;
					}
				}
				catch (Exception)
				{
					fileDeleted = false;
				}
			}

			return fileDeleted;
		}

		private void NotifyUserTemplateAdded(EffectTemplate template)
		{
			// The field is copied first, so an unsubscribe on another thread cannot null it
			// between the check and the call.
			var handler = _EffectTemplateAdded;

			if (handler != null)
			{
				handler(this, template);
			}
		}

		private void NotifyUserTemplateRemoved(EffectTemplate effectTemplate)
		{
			var handler = _EffectTemplateRemoved;

			if (handler != null)
			{
				handler(this, effectTemplate);
			}
		}

		/// <summary>
		/// Stores the icon as base64-encoded PNG, the form GetIcon decodes when a template is
		/// loaded.
		/// </summary>
		private static string EncodeIconDataFromBitmapSource(BitmapSource bitmapSource)
		{
			PngBitmapEncoder encoder = new PngBitmapEncoder();
			var bitmapFrame = BitmapFrame.Create(bitmapSource);

			encoder.Frames.Add(bitmapFrame);

			using (MemoryStream memStream = new MemoryStream())
			{
				encoder.Save(memStream);

				return Convert.ToBase64String(memStream.ToArray());
			}
		}

		private static BitmapSource GetIcon(string iconData)
		{
			BitmapSource returnValue;

			if (iconData != null)
			{
				using (MemoryStream fileStream = new MemoryStream(Convert.FromBase64String(iconData)))
				{
#pragma warning disable 0618
					// OnLoad reads the whole image before the using block disposes the
					// MemoryStream, so the returned bitmap does not depend on that stream.
					returnValue = BitmapFrame.Create(fileStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
#pragma warning restore 0618
				}
			}
			else
			{
				return null;
			}

			return returnValue;
		}
	}
}
