/*
 * Renders the maintenance page for the platform and runs the action posted from its form. A POST's
 * "action" field picks restart, update, reset, play-list or play-template; the handling sets the
 * info or error text for that task and, for restart, update and reset, a deferred Action. GetPages
 * then builds one task page for each capability that _platform reports, always adds the play-list
 * and play-template pages, and attaches the deferred Action to the matching PageResult. Each
 * deferred Action waits 1,000 ms before calling the platform.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;

using Autofac;

using Torverex.Content.Model;
using Torverex.Contracts.Internal;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.MelleVio;

using SympholightCore.Http.Core;

namespace A
{
    internal sealed class SympholightController: IMenuModule
    {
        public SympholightController(SympholightHardwareBase hardware, IPlatformFeatures platform, CPB propfingExportManager)
        {
            _hardware = hardware;
            _platform = platform;
            _propfingExportManager = propfingExportManager;
            _title = EHC.H(277252);
            _uri = EHC.H(277275);
        }

        public string Title => _title;

        public string Uri => _uri;

        /// <summary>
        /// Returning true means the posted form fields arrive in the query collection that GetPages
        /// switches on.
        /// </summary>
        public bool ReadsFormData => true;

        public MenuResult[] GetPages(HttpContext context, Menu parent, string path, bool flag, NameValueCollection query)
        {
            // Only the module's root path is handled; any deeper path returns null.
            if (!String.IsNullOrEmpty(path) && path != @"/")
            {
                return null;
            }
            var err = (string)null;
            var infoProp = (string)null;
            var updateUpdaterErr = (string)null;
            var updateUpdaterInfo = (string)null;
            var resetErr = (string)null;
            var resetInfo = (string)null;
            var infoMsg = (string)null;
            var restartAction = (Action)null;
            var updaterAction = (Action)null;
            var resetAction = (Action)null;
            if (context.Request.HttpMethod == HttpMethod.Post)
            {
                switch (query[@"action"])
                {
                    case @"restart":
                        // The restart Action is only chosen when the platform reports it can
                        // restart; otherwise only the error text is set.
                        if (_platform.CanRestart)
                        {
                            infoProp = @"restart";
                            restartAction = RestartDelayed;
                            break;
                        }
                        err = @"This platform supports automatic restarts.";
                        break;
                    case @"update":
                        if (_platform.CanTriggerUpdate)
                        {
                            // An available update sets both the info text and the deferred update
                            // trigger. When no update is found, only the other info text is set
                            // and nothing is triggered.
                            if (_platform.CheckForUpdate())
                            {
                                updateUpdaterInfo = EHC.H(273914);
                                updaterAction = TriggerUpdateDelayed;
                            }
                            else
                            {
                                updateUpdaterInfo = EHC.H(273989);
                            }
                        }
                        else
                        {
                            updateUpdaterErr = @"Sympholight: This platform supports automatic software updates via server.";
                        }
                        break;
                    case @"reset":
                        if (_platform.CanReset)
                        {
                            resetInfo = EHC.H(274119);
                            resetAction = ResetDelayed;
                        }
                        else
                        {
                            resetErr = @"This platform supports automatic resets.";
                        }
                        break;
                    case @"play-list":
                        infoMsg = EHC.H(274315);
                        _propfingExportManager.E(context);
                        break;
                    case @"play-template":
                        // Answers with a 302 redirect and closes the response directly; the task
                        // pages below are still built and returned.
                        context.Response.RedirectLocation = EHC.H(274358);
                        context.Response.StatusCode = 302;
                        context.Response.Close();
                        break;
                }
            }

            var result = new List<MenuResult>();

            // The capability checks are repeated here, so a page and its deferred Action only
            // appear when the platform supports that task, whether or not anything was posted.
            if (_platform.CanRestart)
            {
                var restartPage = new TaskModule(@"restart", EHC.H(274371), EHC.H(274408), err, infoProp);
                restartPage.PushIndent(EHC.H(270633));
                result.Add(new PageResult(EHC.H(274646), restartPage.TransformText(), HttpStatusCode.OK, restartAction));
            }

            if (_platform.CanTriggerUpdate)
            {
                var updatePage = new TaskModule(
                    @"update",
                    EHC.H(274661),
                    _hardware == SympholightHardwareBase.StandAlone ? EHC.H(274773) : EHC.H(274686),
                    updateUpdaterErr,
                    updateUpdaterInfo);
                updatePage.PushIndent(EHC.H(270633));
                result.Add(new PageResult(EHC.H(276631), updatePage.TransformText(), HttpStatusCode.OK, updaterAction));
            }

            if (_platform.CanReset)
            {
                var resetPage = new TaskModule(@"reset", EHC.H(276658), EHC.H(276709), resetErr, resetInfo);
                resetPage.PushIndent(EHC.H(270633));
                result.Add(new PageResult(EHC.H(276658), resetPage.TransformText(), HttpStatusCode.OK, resetAction));
            }

            // The play-list and play-template pages do not depend on platform capabilities and
            // never carry a deferred Action.
            var playListPage = new TaskModule(@"play-list", EHC.H(277029), EHC.H(277066), null, infoMsg);
            playListPage.PushIndent(EHC.H(270633));
            result.Add(new PageResult(EHC.H(277029), playListPage.TransformText(), HttpStatusCode.OK, null));

            var playTemplatePage = new TaskModule(@"play-template", EHC.H(277133), EHC.H(277170), null, null);
            playTemplatePage.PushIndent(EHC.H(270633));
            result.Add(new PageResult(EHC.H(277223), playTemplatePage.TransformText(), HttpStatusCode.OK, null));

            return result.ToArray();
        }

        /// <summary>
        /// Sleeps for 1,000 ms on the calling thread before restarting; the update and reset
        /// helpers below follow the same pattern.
        /// </summary>
        private void RestartDelayed()
        {
            System.Threading.Thread.Sleep(1000);
            _platform.Restart();
        }

        private void TriggerUpdateDelayed()
        {
            System.Threading.Thread.Sleep(1000);
            _platform.TriggerUpdate();
        }

        private void ResetDelayed()
        {
            System.Threading.Thread.Sleep(1000);
            _platform.Reset();
        }

        private readonly SympholightHardwareBase _hardware;
        private readonly IPlatformFeatures _platform;
        private readonly CPB _propfingExportManager;
        private readonly string _title;
        private readonly string _uri;
    }
}
