/*
 * Writes the current show to a file without touching the existing file until the save has worked.
 * Export streams the show into a ".SAVING" sibling, then replaces the target with it, or deletes
 * the sibling if the save failed. If that file shuffle throws, the sibling is moved to a
 * timestamped name instead, so the saved data survives. It also checks whether every media item in
 * use passes the CoreS video validation. Afterwards it raises ExportFinished, whatever the
 * outcome, and listeners read Success and CoreSCompatible.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torverex.Scripting.Compatibility;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using log4net;

namespace SympholightCore.ShowManagement.Persistence
{
    public class AsynchShowExporter
    {
        private readonly IShowFileManager m_ShowFileManager;
        private readonly string m_FileName;
        private readonly List<object> m_ItemsProvidedExactAsPassed;
        private static readonly string TidyExt = ".SAVING";
        private static readonly ILog ExpLog = LogManager.GetLogger("TORVEREX.Sympholight", "SHOW MANAGEMENT");
        
        private bool m_Success;
        private bool m_CoreSCompatible;

        public AsynchShowExporter(IShowFileManager showFileManager, string fileName, List<object> additionalItems)
        {
            m_ShowFileManager = showFileManager;
            m_FileName = fileName;

            // The caller's list is kept by reference, so changes made to it before Export runs are
            // written out.
            m_ItemsProvidedExactAsPassed = additionalItems;
        }

        public static ILog Log
        {
            get { return ExpLog; }
        }

        public bool Success
        {
            get { return m_Success; }
            private set { m_Success = value; }
        }

        public bool CoreSCompatible
        {
            get { return m_CoreSCompatible; }
            private set { m_CoreSCompatible = value; }
        }

        public EventHandler ExportFinished;

        public void Export()
        {
            try
            {
                // FileMode.Create overwrites any ".SAVING" file left by an earlier run, and
                // FileShare.Read lets others read it while it is being written.
                using (var output = new FileStream(m_FileName + TidyExt, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                {
                    Success = m_ShowFileManager.SaveToStream(output, true, false, m_ItemsProvidedExactAsPassed, null, m_FileName);
                    // Computed while the stream is still open and only when SaveToStream does not
                    // throw; after an exception it keeps its previous value.
                    CoreSCompatible = IsCurrentShowCoreSCompatible();
                }
            }
            catch (Exception)
            {
                // This makes the finally block below discard the temporary file.
                Success = false;
            }
            finally
            {
                try
                {
                    // The old file is deleted first because File.Move fails when the destination
                    // exists.
                    if (Success)
                    {
                        File.Delete(m_FileName);
                        // If the old file is still there after Delete, the temporary file stays
                        // under its ".SAVING" name.
                        if (!File.Exists(m_FileName))
                        {
                            File.Move(m_FileName + TidyExt, m_FileName);
                        }
                    }
                    else
                    {
                        File.Delete(m_FileName + TidyExt);
                    }

                }
                catch (Exception ex)
                {
                    // Fallback name: the date-time stamp goes before the last dot, so "a.b"
                    // becomes "a-<stamp>.b", and the ".SAVING" file is moved there.
                    var timeStamp = DateTime.Now.ToString("yyyy-MM-dd_hh_mm_ss");

                    Log.Error("Error deleting " + ex.Message);
                    try
                    {
                        int extensionIndex = m_FileName.LastIndexOf('.');
                        
                        var file = m_FileName.Substring(0, extensionIndex);
                        var ext  = m_FileName.Substring(extensionIndex);

                        var destination = file + "-" + timeStamp + ext;
                        File.Move(m_FileName + TidyExt, destination);
                        Log.Info("File saved into " + destination);

                    }
                    catch (Exception ex2)
                    {
                        Log.Fatal("Error saving FALLBACK " + ex2.Message);
                    }
                }
            }

            // Raised after success, failure and the fallback alike, so a handler must check
            // Success.
            if (ExportFinished != null)
            {
                ExportFinished(this, EventArgs.Empty);
            }
        }

        public bool IsCurrentShowCoreSCompatible()
        {
            CoreSVideoValidation videoItemValidation = new CoreSVideoValidation(true);
            var mediaItems = m_ShowFileManager.GetUsedMediaItems();
            var result = true;
            foreach (var item in mediaItems)
            {
                // The recursive call comes before "&& result" so it is never short-circuited:
                // every item is checked even after one has failed.
                result = AreMediaItemsCoreSCompatible(item, videoItemValidation) && result;
            }
            // Only one warning is logged, however many items fail.
            if (!result)
                Log.WarnFormat(@"{""ID"":159239043,""EC"":197,""S"":false,""C"":1,""M"":""Cannot export CoreS compatible system. Media library video files must be in HAP or HV1 format. (H=HAP V=With Alpha 1=1080p)"",""F"":""SympholightCore/ShowManagement/Persistence/AsynchShowExporter.cs"",""L"":101,""E"":[""44fktpr+QuvWlFTlZ4qANGDIin8FG3nJLY/bkoiCilk4viwTRXVPx/l4iO4k0AbAyN99thydSw2tB8KAJJzQsQ==""]}");
            return result;
        }

        private bool AreMediaItemsCoreSCompatible(IMediaLibraryItemInternal mediaItems, CoreSVideoValidation videoValidator)
        {
            bool supportedVideoFormat;
            bool supportedNestedVideoFormat;
            
            // A video item that fails validation returns false at once and its children are not
            // visited. A non-video item counts as compatible itself, and only its children decide.
            if (mediaItems is IMediaLibraryVideoItemInternal)
            {
                var mediaItem = (IMediaLibraryVideoItemInternal) mediaItems;
                if (!videoValidator.IsEncodingValid(mediaItem, out supportedVideoFormat))
                    return false;
            }
            supportedNestedVideoFormat = true;
            foreach (var item in mediaItems.Children)
            {
                supportedNestedVideoFormat = AreMediaItemsCoreSCompatible(item, videoValidator) && supportedNestedVideoFormat;
            }
            return supportedNestedVideoFormat;
        }
    }
}
