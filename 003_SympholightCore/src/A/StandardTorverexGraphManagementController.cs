/*
 * Offers a web interface for browsing content objects and calling their content methods with text
 * arguments. GetPages takes the request path after "{base}{menu}/": "{object}" shows one object's
 * callable methods, "{object}/{method}?k=v&..." calls a method, and each of these results is
 * followed by the overview list. An object is referenced either by GUID or by identifier. A method
 * counts as callable only when all of its arguments have direction In. ShowOverview, ShowObject,
 * InvokeMethod and HasCallableMethods each apply that same filter, so they need to be kept
 * consistent. InvokeMethod converts the text arguments, makes the call, and then re-renders the
 * object page with the entered values and a success or error message.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net;

using Torverex.Content.Model;
using Torverex.MelleVio;

using SympholightCore.Http.Core;

namespace A
{
    internal sealed class StandardTorverexGraphManagementController: IMenuModule
    {
        public StandardTorverexGraphManagementController(RuntimeContent content)
        {
            _content = content;

            _title = @"Torverex Content Graph";
            _uri = @"torverex_graph";
        }

        public string Title => _title;

        public string Uri => _uri;

        public bool ReadsFormData => false;

        public MenuResult[] GetPages(HttpContext context, Menu menu, string url, bool hasUsers, NameValueCollection formData)
        {
            var baseUri = EHC.H(175801) + menu.Uri + @"/";

            // The path is unescaped and the base prefix removed. A request whose path is no longer
            // than the base leaves customUri empty, which falls into the overview-only branch.
            var customUri = System.Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Length > baseUri.Length ? System.Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Remove(0, baseUri.Length) : String.Empty;
            // The query string loses its leading '?' and is unescaped as a whole before
            // InvokeMethod splits it on '&' and '='.
            var extraArgs = context.Request.Url.Query.StartsWith(@"?", StringComparison.Ordinal) ? System.Uri.UnescapeDataString(context.Request.Url.Query.Substring(1)) : null;


            var parts = customUri.Split(new[] { '/' });
            
            var result = new System.Collections.Generic.List<MenuResult>();

            // Two segments with a non-blank second one, such as "lamp/SetLevel", call a method.
            // "lamp" or "lamp/" only display the object, and three or more segments produce a 400
            // page.
            if (parts.Length == 2 && !String.IsNullOrWhiteSpace(parts[1]))
            {
                var page = this.InvokeMethod(context, baseUri, parts[0], parts[1], extraArgs);

                if (page != null)
                {
                    result.Add(page);
                }

                result.Add(this.ShowOverview(baseUri));
            }
            else if (parts.Length == 1 || parts.Length == 2)
            {
                if (!String.IsNullOrWhiteSpace(parts[0]))
                {
                    var page = this.ShowObject(context, baseUri, parts[0], null, null, null, null);

                    if (page != null)
                    {
                        result.Add(page);
                    }
                }

                result.Add(this.ShowOverview(baseUri));
            }
            else
            {
                result.Add(ContentManager.CreateErrorPage(context, HttpStatusCode.BadRequest, EHC.H(277689) + baseUri + EHC.H(277754), false));
            }

            return result.ToArray();
        }

        private MenuResult ShowOverview(String baseUri)
        {
            var objectList = new SympholightCore.Templates.ObjectListTemplate();

            // Every instance returned is released, including those skipped because their class has
            // no callable method.
            foreach (var i in _content.GetAllInstances(null))
            {
                if (HasCallableMethods(i.Type.ContentClass))
                {
                    var ident = i.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                    var name = i.GetPropertyValue(BaseContentClass.PropertyDisplayName);
                    var link = (String)null;

                    // Link fallback: the identifier links by identifier; if there is none, the
                    // display name is shown and links by GUID; if both are missing, a fixed label
                    // is shown with no link.
                    if (String.IsNullOrWhiteSpace(ident))
                    {
                        if (String.IsNullOrEmpty(name))
                        {
                            ident = EHC.H(277849);
                        }
                        else
                        {
                            ident = name;
                            link = baseUri + i.ID.ToString();
                        }
                    }
                    else
                    {
                        link = baseUri + ident;
                    }

                    objectList.Entries.Add(new SympholightCore.Templates.ObjectListTemplate.ObjectEntry(
                        ident,
                        i.Type.Name,
                        i.ID.ToString(),
                        (name ?? String.Empty),
                        link,
                        (baseUri + i.ID.ToString())));
                }

                i.Release();
            }

            objectList.PushIndent(EHC.H(270633));
            return new PageResult(EHC.H(277880), objectList.TransformText(), HttpStatusCode.OK, null);
        }

        private MenuResult ShowObject(HttpContext context, string baseUri, string objectRef, String errorMessage, string successMessage, String methodName, System.Collections.Generic.Dictionary<string, string> arguments)
        {
            Guid id;
            // A GUID-shaped reference is looked up by ID, and any other text is treated as an
            // object identifier.
            var obj = Guid.TryParse(objectRef, out id) ? _content.GetInstance(id, true) : _content.GetObjectByIdentifier(objectRef);
            if (obj == null)
            {
                return ContentManager.CreateErrorPage(context, HttpStatusCode.NotFound, EHC.H(277927), false);
            }

            var t = obj.Type;
            var cls = obj.Type.ContentClass;
            // The object is released right away; only its type and class are used afterwards to
            // list the methods.
            obj.Release();

            var apiTemplate = new SympholightCore.Templates.HttpApiTemplate(errorMessage, successMessage);

            foreach (var i in cls.InheritedMethods)
            {
                var keep = true;

                foreach (var j in i.Arguments)
                {
                    if (j.Direction != ContentObjectMethodArgumentDirection.In)
                    {
                        keep = false;
                        break;
                    }
                }

                if (keep)
                {
                    var link = new SympholightCore.Templates.HttpApiTemplate.MethodEntry(
                        i.Name,
                        i.Description ?? String.Empty,
                        (baseUri + objectRef) + @"/" + i.Name);

                    // Only the method that was just invoked gets its argument boxes prefilled.
                    // When called from GetPages, methodName is null, so the arguments dictionary
                    // is never read there and may be null.
                    if (i.Name == methodName)
                    {
                        foreach (var j in i.Arguments)
                        {
                            string value;

                            // An argument that was not submitted is shown empty instead of
                            // failing.
                            if (!arguments.TryGetValue(j.Name, out value))
                            {
                                value = String.Empty;
                            }

                            link.Parameters.Add(new System.Tuple<string, string, string>(
                                j.Name,
                                value,
                                j.Description ?? String.Empty));
                        }
                    }
                    else
                    {
                        foreach (var j in i.Arguments)
                        {
                            link.Parameters.Add(new System.Tuple<string, string, string>(
                                j.Name,
                                String.Empty,
                                j.Description ?? String.Empty));
                        }
                    }

                    apiTemplate.Methods.Add(link);
                }
            }

            return new PageResult(EHC.H(278042) + t.Name + EHC.H(25023) + objectRef, apiTemplate.TransformText(), HttpStatusCode.OK, null);
        }

        private MenuResult InvokeMethod(HttpContext context, string baseUri, string objectRef, String methodName, string argumentText)
        {
            Guid id;
            var obj = Guid.TryParse(objectRef, out id) ? _content.GetInstance(id, true) : _content.GetObjectByIdentifier(objectRef);
            if (obj == null)
            {
                return ContentManager.CreateErrorPage(context, HttpStatusCode.NotFound, EHC.H(277927), false);
            }

            var cls = obj.Type.ContentClass;
            ContentObjectMethodDescriptor mi = null;

            foreach (var i in cls.InheritedMethods)
            {
                if (i.Name == methodName)
                {
                    mi = i;
                    break;
                }
            }

            if (mi == null)
            {
                obj.Release();
                return ContentManager.CreateErrorPage(context, HttpStatusCode.NotFound, EHC.H(278065), false);
            }

            // A method with any argument that is not In is refused with 403, matching the filter
            // that hides such methods from the listing.
            foreach (var i in mi.Arguments)
            {
                if (i.Direction != ContentObjectMethodArgumentDirection.In)
                {
                    obj.Release();
                    return ContentManager.CreateErrorPage(context, HttpStatusCode.Forbidden, EHC.H(278188), false);
                }
            }

            var args = new System.Collections.Generic.Dictionary<string, string>();

            // When there is no query, no arguments are parsed. A piece without '=' aborts with
            // 400; this includes an empty text after '?', because splitting "" yields one empty
            // piece. Splitting at most twice keeps any further '=' inside the value.
            foreach (var i in argumentText != null ? argumentText.Split(new[] { '&' }) : new string[0])
            {
                var kv = i.Split(new[] { '=' }, 2);

                if (kv.Length != 2)
                {
                    obj.Release();
                    return ContentManager.CreateErrorPage(context, HttpStatusCode.BadRequest, EHC.H(277689) + baseUri + EHC.H(277754), false);
                }

                // A repeated key keeps its last value, and keys that match no argument name are
                // ignored later.
                args[kv[0]] = kv[1];
            }

            // Values are placed by argument position, so ps[j] lines up with mi.Arguments[j]. A
            // slot left null means that argument was not supplied.
            var ps = new Object[mi.Arguments.Count];

            foreach (var i in args)
            {
                for (int j = 0; j < mi.Arguments.Count; j++)
                {
                    if (mi.Arguments[j].Name == i.Key)
                    {
                        ps[j] = i.Value;

                        break;
                    }
                }
            }

            var enoughData = true;

            // If any argument is missing, the method is not called and the object page is shown
            // again with the values entered, without a message.
            for (int i = 0; i < ps.Length; i++)
            {
                if (ps[i] == null)
                {
                    enoughData = false;
                    break;
                }
            }

            var exceptionMsg = (String)null;
            var successMessage = (String)null;

            if (enoughData)
            {
                for (int i = 0; i < ps.Length; i++)
                {
                    if (ps[i] != null)
                    {
                        // Object-reference arguments are resolved by identifier only, not by GUID.
                        // An empty or blank value passes null to the method.
                        if (mi.Arguments[i].Type is ObjectRefPropertyType)
                        {
                            var instance = (RuntimeContentObject)null;

                            var instanceRef = ps[i] as String;
                            if (instanceRef != null)
                            {
                                instance = _content.GetObjectByIdentifier(instanceRef);
                            }

                            instance?.Release();

                            if (!String.IsNullOrWhiteSpace(instanceRef) && instance == null)
                            {
                                exceptionMsg = EHC.H(278265) + methodName + EHC.H(278280) + obj.Type.Name + EHC.H(25023) + objectRef + EHC.H(278329) + mi.Arguments[i].Name + EHC.H(278382);

                                obj.Release();

                                break;
                            }

                            ps[i] = instance;
                        }
                        else
                        {
                            var t = mi.Arguments[i].Type.RuntimeValueType;

                            try
                            {
                                // Other arguments are converted from text with the TypeDescriptor
                                // converter for the argument's runtime type. The first conversion
                                // failure stops the loop and becomes the page's error message.
                                ps[i] = TypeDescriptor.GetConverter(t).ConvertFrom(ps[i]);
                            }
                            catch (Exception ex)
                            {
                                exceptionMsg = EHC.H(278265) + methodName + EHC.H(278280) + obj.Type.Name + EHC.H(25023) + objectRef + EHC.H(278329) + mi.Arguments[i].Name + EHC.H(56705) + ex.Message;

                                obj.Release();

                                break;
                            }
                        }
                    }
                }

                if (exceptionMsg == null)
                {
                    try
                    {
                        // The call is made only when every argument converted. A non-null return
                        // value is appended to the success message as text, and an exception
                        // becomes the error message.
                        var res = obj.CallContentMethodInOut(mi.Name, ps);

                        if (res != null)
                        {
                            successMessage = EHC.H(278265) + methodName + EHC.H(278475) + obj.Type.Name + EHC.H(25023) + objectRef + EHC.H(278546) + (res != null ? res.ToString() : null);
                        }
                        else
                        {
                            successMessage = EHC.H(278265) + methodName + EHC.H(278475) + obj.Type.Name + EHC.H(25023) + objectRef + EHC.H(5737);
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptionMsg = EHC.H(278581) + mi.Name + EHC.H(278634) + obj.Type.Name + EHC.H(25023) + objectRef + EHC.H(56705) + ex.Message;
                    }

                    obj.Release();
                }
            }
            else
            {
                obj.Release();
            }

            // Every path through this method re-renders the object page, carrying the messages and
            // the submitted arguments into the method's form.
            return this.ShowObject(context, baseUri, objectRef, exceptionMsg, successMessage, methodName, args);
        }

        /// <summary>
        /// True as soon as one inherited method has only In arguments. A class with no methods, or
        /// whose methods all have an Out-style argument, is left out of the overview.
        /// </summary>
        private static bool HasCallableMethods(ContentClass contentClass)
        {
            foreach (var i in contentClass.InheritedMethods)
            {
                var keep = true;

                foreach (var j in i.Arguments)
                {
                    if (j.Direction != ContentObjectMethodArgumentDirection.In)
                    {
                        keep = false;
                        break;
                    }
                }

                if (keep)
                {
                    return true;
                }
            }

            return false;
        }

        private readonly RuntimeContent _content;

        private readonly string _title;
        private readonly string _uri;
    }
}
