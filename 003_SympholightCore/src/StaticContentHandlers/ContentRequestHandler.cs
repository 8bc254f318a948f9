/*
 * Serves requests under the path prefix held in Key by stripping that prefix, unescaping the rest
 * and matching it against a fixed list of routes. The routes are a health ping, a serialized
 * sheet, image lookups, gallery images, files on disk under rootPath and per-instance JSON
 * settings read from the runtime content object tree. Routes are tested in order, and the first
 * match sends its response and returns. Anything unmatched, or any lookup that yields nothing,
 * ends in a 404.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;

using Torverex.Base.Utils;
using Torverex.Content.Model;

using Torverex.Content.ActionPad.Controls.ContentModel;
using SympholightCore.Http.Core;

namespace StaticContentHandlers
{
    internal sealed partial class ContentRequestHandler : IHttpRequestHandler
    {
        public void Handle(HttpContext context)
        {
            string uri = context.Request.Url.AbsolutePath;
            // A path shorter than Key is replaced by Key so the Remove below cannot run past the
            // end; the resulting empty filename matches no route and falls through to 404.
            if (uri.Length < (Key.Length))
            {
                uri = Key;
            }

            // Separators are swapped before unescaping, so an encoded %2F still ends up as '/'.
            // For example, with an 8-character Key, "/content/AP" leaves "/AP" where the separator
            // is '/'.
            string filename = Uri.UnescapeDataString(uri.Replace('/', Path.DirectorySeparatorChar)).Remove(0, (Key).Length);

            if (filename == "/ping")
            {
                context.SendAndClose(@"{""status"":""okay""}", MimeTypeUtility.GetMimeType(filename));
                return;
            }

            if (filename == "/AP")
            {
                // The defaults mean no group was requested: gs stays true and id stays -1 unless a
                // groupId key appears.
                int id = -1;
                bool gs = true;
                bool fPrefillImport = false;
                var nvc = context.Request.QueryString;

                if (nvc.HasKeys())
                {
                    for (var i = 0; i < nvc.Count; i++)
                    {
                        String key = nvc.GetKey(i);
                        if (String.Compare(key, "groupId", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Any groupId key clears gs, even one whose value fails to parse, so
                            // the id can stay -1 while gs is false.
                            gs = false;
                            var values = nvc.GetValues(i);
                            if (values != null)
                            {
                                try
                                {
                                    // Only the first value of a repeated groupId is read; a
                                    // non-integer value is logged and the id keeps its previous
                                    // value.
                                    id = Convert.ToInt32(values[0], CultureInfo.InvariantCulture);
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.Trace.WriteLine("Failed to convert http query string param 'groupId' to integer value. " + ex.Message);
                                }
                            }
                        }

                        // The key's mere presence turns on prefill mode; its value is never read.
                        if (String.Compare(key, "prefillImport", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            fPrefillImport = true;
                        }
                    }
                }

                // Prefill mode takes priority over the normal sheet and is sent without the
                // empty-payload fallback.
                if (fPrefillImport)
                {
                    string payloadPF = GetSheetNetSerializedPF(gs, id);
                    context.SendAndClose(payloadPF, MimeTypeUtility.GetMimeType(filename));
                    return;
                }

                string payload = GetSheetNetSerialized(gs, id);
                // A null or empty sheet is replaced with the empty-sheet page, so this route
                // always answers with content.
                if (String.IsNullOrEmpty(payload))
                {
                    payload = new FallbackPageFactory().GetEmptySheet();
                }
                context.SendAndClose(payload, MimeTypeUtility.GetMimeType(filename));
                return;
            }

            // The thumbnail, image and screen prefixes all pass the whole filename to GetImage,
            // take the MIME type from the extension and answer 404 when GetImage returns null.
            if (filename.StartsWith("/AP/Thumbnail/", StringComparison.Ordinal))
            {
                byte[] imageStreams = GetImage(filename);
                if (imageStreams == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound, null);
                    return;
                }
                context.SendAndClose(imageStreams, MimeTypeUtility.GetMimeType(filename));
                return;
            }
        
            if (filename.StartsWith("/AP/Image/", StringComparison.Ordinal))
            {
                byte[] imageStreams = GetImage(filename);
                if (imageStreams == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound, null);
                    return;
                }
                context.SendAndClose(imageStreams, MimeTypeUtility.GetMimeType(filename));
                return;
            }

            if (filename.StartsWith("/AP/Screen/", StringComparison.Ordinal))
            {
                byte[] image = GetImage(filename);
                if (image == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound, null);
                    return;
                }
                context.SendAndClose(image, MimeTypeUtility.GetMimeType(filename));
                return;
            }

            if (filename.StartsWith("/AP/gl/", StringComparison.Ordinal))
            {
                string mime;
                // The gallery helper reports its own MIME type, so the extension of the request is
                // not used here.
                byte[] imageStreams = GetGalleryImage(filename, out mime);
                if (imageStreams == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound, null);
                    return;
                }
                context.SendAndClose(imageStreams, mime);

                return;
            }

            if (filename.StartsWith("/AP/light/", StringComparison.Ordinal))
            {
                // Both paths are normalized with GetFullPath. A request that resolves outside
                // AP/light/ under rootPath, for example through "..", is refused with 404 before
                // any file is read; the prefix test is ordinal and case-sensitive.
                string lightPath = Path.Combine(rootPath, filename.TrimStart('/', Path.DirectorySeparatorChar));
                string lightBase = Path.GetFullPath(Path.Combine(rootPath, "AP/light/"));
                if (!Path.GetFullPath(lightPath).StartsWith(lightBase, StringComparison.Ordinal))
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound, null);
                    return;
                }
                byte[] image = GetDaliImage(lightPath);
                if (image == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound, null);
                    return;
                }
                context.SendAndClose(image, MimeTypeUtility.GetMimeType(filename));

                return;
            }

            if (filename.StartsWith("/AP/JsonAc/", StringComparison.Ordinal))
            {
                // The id is the last path segment without its extension, so
                // "/AP/JsonAc/btn12.json" gives "btn12", which selects ApButton.Class below.
                String id = Path.GetFileNameWithoutExtension(filename);

                ContentClass cl = null;
                // The prefix picks the content class whose instances are searched, and the first
                // matching prefix wins. An id with none of these prefixes leaves cl null and ends
                // in 404.
                if (id.StartsWith("tab", StringComparison.Ordinal)) cl = ApTab.Class;
                else if (id.StartsWith("btn", StringComparison.Ordinal)) cl = ApButton.Class;
                else if (id.StartsWith("tbtn", StringComparison.Ordinal)) cl = ApToggleButton.Class;
                else if (id.StartsWith("anb", StringComparison.Ordinal)) cl = ApImageContentModel.Class;
                else if (id.StartsWith("anl", StringComparison.Ordinal)) cl = ApGroupContentModel.Class;
                else if (id.StartsWith("anmp", StringComparison.Ordinal)) cl = ApMenuContentModel.Class;
                else if (id.StartsWith("lab", StringComparison.Ordinal)) cl = ApLabel.Class;
                else if (id.StartsWith("ddmn", StringComparison.Ordinal)) cl = ApWebViewContentModel.Class;
                else if (id.StartsWith("gal", StringComparison.Ordinal)) cl = ApSpacerContentModel.Class;

                String instSettings = "";
                if (cl != null)
                {
                    // All instances of the class are scanned in turn, and the first whose id
                    // property equals the requested id supplies the settings.
                    foreach (RuntimeContentObject inst in RootContentObject.GetAllInstances(cl))
                    {

                        if (inst.GetPropertyValue(ApBasic.PropertyId) == id)
                        {
                            instSettings = inst.GetPropertyValue(ApBasic.PropertySettings);
                            break;
                        }
                    }
                }
                // No matching instance and an empty settings string are both reported as 404.
                if (String.IsNullOrEmpty(instSettings))
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound, null);
                    return;
                }

                context.SendAndClose(instSettings, "application/json");
                return;
            }

            // Any filename that matched none of the routes above, including the empty one from a
            // short path, ends here.
            context.CloseWithHttpError(HttpStatusCode.NotFound, null);
        }
    }
}
