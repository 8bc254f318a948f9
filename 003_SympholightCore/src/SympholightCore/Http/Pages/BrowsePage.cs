/*
 * Serves the REST browse pages that list content instances and let a browser call their methods.
 * GetPages strips the browse prefix from the request path and picks a case by segment count. No
 * instance gives the full list. An instance adds that instance's method page. An instance plus a
 * method name first calls the method with arguments taken from the query string, then adds the
 * instance page showing the result or error. Only methods whose arguments are all inputs are shown
 * or callable, and every content object fetched is released once its data has been read.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

using SympholightCore.Http.Core;
using SympholightCore.Http.Server;

using Torverex.Content.Model;

namespace SympholightCore.Http.Pages
{
    /// <summary>
    /// Lists the content instances and lets the browser call their methods
    /// </summary>
    internal sealed class BrowsePage : SettingsPage
	{
        /// <summary>
        /// 
        /// </summary>
        /// <param name="content"></param>
        public BrowsePage(RuntimeContent content)
        {
            // Every listing and call reads instances from this content afresh rather than caching
            // them.
            m_content = content;

            Title = Loc.Strings.BrowserUiBrowseTopLinkText;
            Uri = Loc.Strings.BrowserUiBrowseTopLinkUrl;
        }

        /// <summary>
        /// 
        /// </summary>
        public string Title { get; private set; }
        /// <summary>
        /// 
        /// </summary>
        public string Uri { get; private set; }
        /// <summary>
        /// 
        /// </summary>
        public bool IsTopLevelPage { get { return false; } }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="cur"></param>
        /// <param name="path"></param>
        /// <param name="isRest"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public EPage[] GetPages(HttpContext ctx, UPage cur, String path, bool isRest, NameValueCollection query)
        {
            // The request path must start with this prefix, which is RestPath followed by this
            // page's Uri and a slash; only the text after it is split into segments.
            string pathPrefix = $"{SympholightHttpServer.RestPath}{cur.Uri}/";
            string requestPath = System.Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            // A path no longer than the prefix becomes empty, splits into one empty segment and so
            // yields only the instance list. Otherwise the first prefix-length characters are cut
            // away, leaving e.g. 'lamp1/Toggle'.
            requestPath = requestPath.Length > pathPrefix.Length
                ? System.Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).Remove(0, pathPrefix.Length)
                : string.Empty;
            // The unescaped text after '?' becomes the method's argument list, such as
            // 'level=5&name=x'; without a leading '?' it is null and no arguments are parsed.
            string xqueryMethod = ctx.Request.Url.Query.StartsWith("?", StringComparison.Ordinal) ? System.Uri.UnescapeDataString(ctx.Request.Url.Query.Substring(1)) : null;
            var segments = requestPath.Split('/');

            var pages = new List<EPage>();
            // The segment count picks the page: 'lamp1/Toggle' gives two segments and a call;
            // 'lamp1' or 'lamp1/' gives one segment, or two with an empty second, and only the
            // instance page; 'a/b/c' gives three and a 400 error.
            switch (segments.Length)
            {
                case 2 when !string.IsNullOrWhiteSpace(segments[1]):
                    //  .../browse/[instance]/method
                    {
                        // The second segment is the method name and the query text is its
                        // arguments. A refused or unknown call returns an error page instead,
                        // which is added the same way, ahead of the full list.
                        var page = OnBrowseInstancesPage(ctx, pathPrefix, segments[0], segments[1], xqueryMethod);
                        if (page != null)
                            pages.Add(page);
                    }
                    // [...pathPrefix...]/browse/
                    pages.Add(OnBrowseInstancesPage(pathPrefix));
                    break;

                case 1:
                case 2:
                    // .../browse/[instance]
                    if (!string.IsNullOrWhiteSpace(segments[0]))
                    {
                        // Nulls for error, result, requested method and arguments give the plain
                        // instance page with no message and no prefilled values; it comes before
                        // the list in the returned array.
                        EPage page = OnBrowseInstancesPage(ctx, pathPrefix, segments[0], null, null, null, null);
                        if (page != null)
                            pages.Add(page);
                    }
                    // [...pathPrefix...]/
                    pages.Add(OnBrowseInstancesPage(pathPrefix));
                    break;

                default:
                    // Three or more segments get only the 400 error, with no list page.
                    pages.Add(PageUtil.SendJsonErrorResponse(ctx, HttpStatusCode.BadRequest, $"Invalid browse url '{pathPrefix}', browse urls must only contain at most three segments.", false));
                    break;
                
            }

            return pages.ToArray();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private EPage OnBrowseInstancesPage(String path)
        {
            // Builds the instance list. Each instance whose class has a browser-callable method
            // becomes an entry with a label, type name, ID, display name, link and ID link, and
            // the list is serialized to JSON.
            var list = new TwBrowsePage();
            var rc = this.m_content;
            var instances = rc.GetAllInstances(null);
            foreach (var i in instances)
            {
                // Instances that fail this test are skipped but are still released below.
                if (IsInterestingInstance(i.Type.ContentClass))
                {
                    var ps = i.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                    var pd = i.GetPropertyValue(BaseContentClass.PropertyDisplayName);
                    string url = null;
                    // The label falls back in steps. Identifier 'lamp1' links to path+'lamp1'.
                    // With no identifier, display name 'Lamp' is shown and links by ID. With
                    // neither, '[no identifier]' is shown with a null link, leaving only the ID
                    // link passed as the last argument.
                    if (string.IsNullOrWhiteSpace(ps))
                    {
                        if (string.IsNullOrEmpty(pd))
                        {
                            ps = "[no identifier]";
                        }
                        else
                        {
                            ps = pd;
                            url = path + i.ID.ToString();
                        }
                    }
                    else
                    {
                        url = path + ps;
                    }
                    list.Instances.Add(new TwBrowsePage.InstanceEntry(ps, i.Type.Name, i.ID.ToString(), pd ?? string.Empty, url, path + i.ID.ToString()));
                }
                // Every instance returned is released, whether listed or not, after its properties
                // have been copied into strings.
                i.Release();
            }
            list.Filename = Loc.Strings.BrowserUiPageFilenameFormat;
            String jsonResult = list.ProduceOutput();
            return new HttpPage(Loc.Strings.BrowserUiBrowseListTitle, jsonResult, HttpStatusCode.OK, null);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="path"></param>
        /// <param name="instanceid"></param>
        /// <param name="error"></param>
        /// <param name="result"></param>
        /// <param name="requestedMethod"></param>
        /// <param name="requestArgs"></param>
        /// <returns></returns>
        private EPage OnBrowseInstancesPage(HttpContext ctx, String path, String instanceid, String error, String result, String requestedMethod, Dictionary<string, string> requestArgs)
        {
            // Builds one instance's method page. A GUID string looks the instance up by ID and any
            // other text looks it up by identifier, so both kinds of link produced by the list
            // resolve here.
            var isGuidPath = Guid.TryParse(instanceid, out var cid);
            var obj = isGuidPath ? m_content.GetInstance(cid, true) : m_content.GetObjectByIdentifier(instanceid);
            if (obj == null)
                return PageUtil.SendJsonErrorResponse(ctx, HttpStatusCode.NotFound, "Unknown content instance identifier.", false);

            var type = obj.Type;
            var cls = obj.Type.ContentClass;


            // Only the type and class metadata are used after this point, so the instance is
            // released before its methods are listed.
            obj.Release();

            var resp = new BrowseInstancesPage(error, result);

            // A method with any argument whose direction isn't In is hidden, the same rule that
            // the call path and IsInterestingInstance apply.
            foreach (var m in cls.InheritedMethods)
            {
                var args = m.Arguments;
                var hideMethod = false;
                foreach (var arg in args)
                {
                    if (arg.Direction != ContentObjectMethodArgumentDirection.In)
                    {
                        hideMethod = true;
                        break;
                    }
                }
                if (!hideMethod)
                {
                    // Each link is path+instance+'/'+name, which GetPages reads back as the
                    // two-segment call case.
                    var method = new BrowseInstancesPage.PageMethod(m.Name, m.Description ?? string.Empty, path + instanceid + "/" + m.Name);
                    // For the method just called, each argument shows the value the browser sent,
                    // or empty if that name was absent, so the form keeps what was entered. Other
                    // methods list their arguments blank, and requestArgs is read only in this
                    // branch.
                    if (m.Name == requestedMethod)
                    {
                        foreach (var arg in args)
                        {
                            string str;
                            if (!requestArgs.TryGetValue(arg.Name, out str))
                                str = string.Empty;
                            method.Arguments.Add(new Tuple<string, string, string>(arg.Name, str, arg.Description ?? string.Empty));
                        }
                    }
                    else
                    {
                        foreach (var arg in args)
                        {
                            method.Arguments.Add(new Tuple<string, string, string>(arg.Name, string.Empty, arg.Description ?? string.Empty));
                        }
                    }
                    resp.Methods.Add(method);
                }
            }
            string jsonResult = resp.ProduceOutput();
            // The title appends the type name and the instance text as it appeared in the URL,
            // e.g. 'Lamp/lamp1'.
            return new HttpPage(Loc.Strings.BrowserUiBrowseInstanceTitle + type.Name + "/" + instanceid, jsonResult, HttpStatusCode.OK, null);

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="path"></param>
        /// <param name="instanceid"></param>
        /// <param name="queryMethod"></param>
        /// <param name="requestArgs"></param>
        /// <returns></returns>
        private EPage OnBrowseInstancesPage(SympholightCore.Http.Core.HttpContext ctx, String path, String instanceid, String queryMethod, string requestArgs)
        {
            // Calls one method from the browser, then renders the instance page through the
            // seven-argument overload, passing along any error, the result text and the parsed
            // arguments.
            Guid cid;
            var obj = Guid.TryParse(instanceid, out cid) ? m_content.GetInstance(cid, true) : m_content.GetObjectByIdentifier(instanceid);

            if (obj == null)
                return PageUtil.SendJsonErrorResponse(ctx, HttpStatusCode.NotFound, "Unknown content instance identifier.", false);

            var type = obj.Type;
            var cls = obj.Type.ContentClass;

            // The first inherited method whose name matches exactly is used; a miss returns 404
            // after releasing the instance.
            var method = cls.InheritedMethods.Find(m => m.Name == queryMethod);
            if (method == null)
            {
                obj.Release();
                return PageUtil.SendJsonErrorResponse(ctx, HttpStatusCode.NotFound, "Unknown method.", false);
            }
            // A method with any non-In argument is refused with 403 even when it is requested
            // directly by URL, matching the page that hides it.
            foreach (var arg in method.Arguments)
            {
                if (arg.Direction != ContentObjectMethodArgumentDirection.In)
                {
                    obj.Release();
                    return PageUtil.SendJsonErrorResponse(ctx, HttpStatusCode.Forbidden, "Method requires an output argument so can't be called from the browser.", false);
                }
            }


            var argsDict = new Dictionary<String, String>();

            if (requestArgs != null)
            {
                // Splits 'a=1&b=x=y' into a→'1' and b→'x=y', because each pair splits at its first
                // '=' only. A pair without '=', including the empty one left by a trailing '&',
                // aborts with 400, and a repeated name keeps its last value.
                foreach (var argPair in requestArgs.Split('&'))
                {
                    var parts = argPair.Split(new char[] { '=' }, 2);
                    if (parts.Length != 2)
                    {
                        obj.Release();
                        return PageUtil.SendJsonErrorResponse(ctx, HttpStatusCode.BadRequest, $"Invalid browse url '{path}', browse urls must only contain at most three segments.", false);
                    }
                    argsDict[parts[0]] = parts[1];
                }
            }

            // argsList is positional: each parsed value goes to the index of the argument with the
            // same name, and names matching no argument are dropped. For example, arguments
            // (level, fade) with 'fade=2&x=9' give [null, '2'].
            var argsList = new object[method.Arguments.Count];

            foreach (var arg in argsDict)
            {
                for (var i = 0; i < method.Arguments.Count; i++)
                {
                    if (method.Arguments[i].Name == arg.Key)
                    {
                        argsList[i] = arg.Value;
                        break;
                    }
                }
            }

            // Any argument left unset cancels the call without an error, so the instance page is
            // simply shown again with the values that were supplied.
            var callMethod = true;
            // check that all values are provided
            for (var i = 0; i < argsList.Length; i++)
            {
                if (argsList[i] == null)
                {
                    callMethod = false;
                    obj.Release();
                    break;
                }
            }

            String methodResultValue = null;
            String valueError = null;

            if (callMethod)
            {
                for (var i = 0; i < argsList.Length; i++)
                {
                    if (argsList[i] != null)
                    {
                        // An object-reference argument is resolved by identifier, the object found
                        // is released at once, and that reference is passed. When nothing is
                        // found, a blank identifier passes null, while a non-blank one stops with
                        // an error.
                        if (method.Arguments[i].Type is ObjectRefPropertyType) // ObjRef type
                        {
                            RuntimeContentObject p = null;
                            var identifier = argsList[i] as string;
                            if (identifier != null)
                            {
                                // find implicitly named global ec object reference of the specified type
                                p = m_content.GetObjectByIdentifier(identifier);
                            }

                            if (p != null)
                                p.Release();

                            if (!string.IsNullOrWhiteSpace(identifier) && p == null)
                            {
                                valueError = $"Method '{queryMethod}' of Object '{type.Name}/{instanceid}' requires argument {method.Arguments[i].Name}, indicate a non-existent instance identifier.";
                                obj.Release();
                                break;
                            }

                            argsList[i] = p;
                        }
                        else
                        {
                            var t = method.Arguments[i].Type.RuntimeValueType;

                            try
                            {
                                // Other arguments are converted from text by the TypeDescriptor
                                // converter for their type, e.g. '42' for an Int32 argument
                                // becomes 42. A failed conversion records the exception message
                                // and ends the loop, so no call is made.
                                argsList[i] = TypeDescriptor.GetConverter(t).ConvertFrom(argsList[i]);
                            }
                            catch (Exception e)
                            {
                                valueError = $"Method '{queryMethod}' of Object '{type.Name}/{instanceid}' requires argument {method.Arguments[i].Name}, invalid value, {e.Message}";
                                obj.Release();
                                break;
                            }
                        }
                    }
                }

                if (valueError == null)
                {
                    try
                    {
                        // A non-null return value is shown through ToString and a null one as
                        // '[success]'; any exception from the call becomes the error text instead.
                        var result = obj.CallContentMethodInOut(method.Name, argsList);

                        methodResultValue = result != null
                          ? $"Method '{queryMethod}' of Object '{type.Name}/{instanceid}' - result: {result.ToString()}"
                          : $"Method '{queryMethod}' of Object '{type.Name}/{instanceid}' - result: [success]";
                    }
                    catch (Exception e)
                    {
                        valueError = $"Method '{method.Name}' of Object '{type.Name}/{instanceid}' invocation error: {e.Message}";
                    }
                    // The instance is released here after the call, whether it succeeded or
                    // failed; every earlier exit releases it itself, so it is released exactly
                    // once.
                    obj.Release();
                }


            }

            // Always ends by re-rendering the instance page, which looks the instance up again and
            // shows valueError, the result and the values that were sent.
            return OnBrowseInstancesPage(ctx, path, instanceid, valueError, methodResultValue, queryMethod, argsDict);
        }

        /// <summary>
        /// Only classes with at least one method callable from the browser are listed
        /// </summary>
        /// <param name="cls"></param>
        /// <returns></returns>
        private static bool IsInterestingInstance(ContentClass cls)
        {
            // Returns true as soon as one inherited method has only In arguments. A method with no
            // arguments counts as callable, and a class with no methods gives false.
            foreach (var m in cls.InheritedMethods)
            {
                var callable = true;
                foreach (var arg in m.Arguments)
                {
                    if (arg.Direction != ContentObjectMethodArgumentDirection.In)
                    {
                        callable = false;
                        break;
                    }
                }
                if (callable)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        private readonly RuntimeContent m_content;
    }
}
