/*
 * Serves the sequence transport over HTTP. A POST under the direct sequence segment controls one
 * sequence by GUID, the overview URL writes the live status of all sequences as JSON, and other
 * paths return the page content. A priority-sorted array of sequences is cached and rebuilt when
 * the sequencer's list changes. A counter, sent with each status response, rises whenever the
 * list, any cue set or the priority order changes. The lock guards the counter and the cache
 * reference, which event handlers update while requests read them.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Collections.Specialized;

using SympholightCore.Http.Core;
using SympholightCore.Http.Server;
using Torverex.Content.Model;
using log4net;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Base.Data.Serialization;

using BaseContentClass = Torverex.Content.Model.BaseContentClass;

namespace SympholightCore.Http.Pages
{
    /// <summary>
    /// Displays and controls the sequences
    /// </summary>
    internal sealed class SequenceTransportSettingsPage: SettingsPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="content"></param>
        /// <param name="seqr"></param>
        public SequenceTransportSettingsPage(RuntimeContent content, Torverex.OldRenderEngine.Sequencer.Engine.Sequencer seqr)
        {
            m_content = content;
            m_seqr = seqr;

            Title = Loc.Strings.BrowserUiSequencesTopLinkText;
            Uri = Loc.Strings.BrowserUiSequencesTopLinkUrl;

            // The cache is filled before subscribing, so m_sequences is non-null before the first
            // request or event.
            OnSequenceListChanged(m_seqr, EventArgs.Empty);
            m_seqr.SequenceListChanged += OnSequenceListChanged;
            content.PropertyChanged += OnContentPropertyChanged;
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
        public bool IsTopLevelPage => false;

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
            // Removes every occurrence of '/'+Uri and any query, leaving e.g.
            // '<segment>/<guid>/<action>/<value>' or the overview URL.
            path = path.Replace("/" + Uri, string.Empty);
            // remove query
            int qpos = path.IndexOf('?');
            if (qpos > -1)
            {
                path = path.Substring(0, qpos);
            }


            if (ctx.Request.HttpMethod == HttpMethod.Post)
            {
                // Empty entries are dropped, so a leading or doubled slash doesn't shift the
                // positions of segment, GUID, action and value.
                var parts = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                bool handled = false;
                if (parts.Length >= 3 && parts[0] == Loc.Strings.RestApiDirectSequenceSegment)
                {
                    // Only a full GUID that resolves to a SequenceImpl is accepted; anything else
                    // leaves handled false and ends in 404.
                    Guid id;
                    // full id e.g. "B97B284E-0B40-46E5-B150-DA1A68B7FB20"
                    var seq = Guid.TryParse(parts[1], out id) ? m_content.GetInstance(id, false) as SequenceImpl : null;
                    if (seq != null)
                    {
                        var rpath = parts[2];
                        switch (rpath)
                        {
                            // Play resumes a paused sequence instead of starting it again.
                            case Loc.Strings.RestApiDirectSequencePlayAction:
                                {
                                    if (seq.IsPaused)
                                        seq.Resume();
                                    else
                                        seq.Play();
                                    handled = true;
                                }
                                break;
                            // Pause toggles: a paused sequence resumes and any other sequence is
                            // paused.
                            case Loc.Strings.RestApiDirectSequencePauseAction:
                                {
                                    if (seq.IsPaused)
                                        seq.Resume();
                                    else
                                        seq.Pause();
                                    handled = true;
                                }
                                break;
                            case Loc.Strings.RestApiDirectSequenceStopAction:
                                {
                                    seq.Stop();
                                    handled = true;
                                }
                                break;
                            case Loc.Strings.RestApiDirectSequencePrevAction:
                                {
                                    seq.PreviousCue(1500000);
                                    handled = true;
                                    break;
                                }
                            case Loc.Strings.RestApiDirectSequenceNextAction:
                                {
                                    seq.GoToNextCue();
                                    handled = true;
                                    break;
                                }
                            // The cue GUID is the fourth segment. A missing, malformed or non-cue
                            // value changes nothing but still answers OK, as the other value
                            // actions below do.
                            case Loc.Strings.RestApiSequenceControlCueAction:
                                {
                                    if (parts.Length >= 4)
                                    {
                                        SequenceCueImpl cue = Guid.TryParse(parts[3], out id) ? m_content.GetInstance(id, false) as SequenceCueImpl : null;
                                        if (cue != null)
                                            seq.GoToCue(cue);
                                    }
                                    handled = true;
                                    break;
                                }
                            case Loc.Strings.RestApiDirectSequenceFinishAction:
                                {
                                    // Finishing is set only when the value equals the finish text;
                                    // any other value clears it.
                                    if(parts.Length >= 4)
                                        seq.SetFinish(parts[3] == Loc.Strings.RestApiDirectSequenceFinish);
                                    handled = true;
                                    break;
                                }
                            case Loc.Strings.RestApiSequenceControlOpacityAction:
                                {
                                    if (parts.Length >= 4)
                                    {
                                        float opacity;
                                        // Opacity is assigned only when the text parses.
                                        if (FloatSerializer.Instance.ParseTextValue(parts[3], true, seq.Opacity, out opacity))
                                            seq.Opacity = opacity;
                                    }
                                    handled = true;
                                    break;
                                }
                            case Loc.Strings.RestApiDirectSequenceJumpToAction:
                                {
                                    if (parts.Length >= 4)
                                    {
                                        long pos;
                                        
                                        // The value is in whole seconds and is stored in the unit
                                        // OnPage turns into ticks by multiplying by ten, a
                                        // millionth of a second; e.g. '90' sets 90,000,000.
                                        if (LongSerializer.Instance.ParseTextValue(parts[3], true, 0, out pos))
                                            seq.Position = pos * 1000000;
                                    }
                                    handled = true;
                                    break;
                                }
                        }
                    }
                }
                    // The reply is written straight to the context: a fixed JSON OK, or 404 for a
                    // wrong segment, an unknown sequence or an unknown action.
                    if (handled)
                    {
                        // return success
                        ctx.SendAndClose("{ \"Response\": \"OK\" }", Loc.Strings.RestApiApplicationJsonContentType);
                    }
                    else
                    {
                        ctx.CloseWithHttpError(HttpStatusCode.NotFound, null);
                    }

                    // Do not invoke MessagesReceived event from here, because it can
                    // construct the Messages array and commit messages
                    return PageUtil.NoEvents;
                }
                // The overview URL writes the live status directly, adding a header that points at
                // the top link URL, and returns NoEvents.
                if (path == Loc.Strings.BrowserUiOverviewTopLinkUrl)
                {
                    ctx.Response.AddHeader(Loc.Strings.BrowserUiTopLinkHeaderKey, Loc.Strings.BrowserUiTopLinkUrl);
                    OnPage(ctx);

                    // Do not invoke MessagesReceived event from here, because it can
                    // construct the Messages array and commit messages
                    return PageUtil.NoEvents;
                }
                else
                {
                    // Any other path gets page content built with no sequence arguments, returned
                    // as a normal page.
                    SequenceTransportSettingsPageContent spage = new SequenceTransportSettingsPageContent();
                    spage.Filename = Loc.Strings.BrowserUiPageFilenameFormat;
                    string jsonResult = spage.ProduceOutput();
                    return new EPage[] { new HttpPage(Loc.Strings.BrowserUiSequencesTopLinkText, jsonResult, HttpStatusCode.OK, null) };
                }
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            void OnContentPropertyChanged(object sender, Torverex.Contracts.Internal.Common.ValueEventArgs<RuntimeProperty> e)
            {
                // Only the changed property's description is checked, so a cue or priority change
                // on any instance raises the counter.
                if (e.Value.Description == Sequence.PropertyCues)
                {
                    // reset _psSeqId
                    lock (m_lock)
                    {
                        m_psSeqId++;
                    }
                    return;
                }
                if (e.Value.Description == Sequence.PropertyPriority)
                {
                    // reset _psSeqId
                    lock (m_lock)
                    {
                        m_psSeqId++;
                        // A priority change re-sorts the cached array in place, highest priority
                        // first: 3, 7, 5 become 7, 5, 3.
                        Array.Sort(m_sequences, (e1, e2) => (e2.Priority - e1.Priority));
                    }
                    return;
                }
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            void OnSequenceListChanged(object sender, EventArgs e)
            {
                // Fetches a fresh array from the sequencer and sorts it the same way. This happens
                // under the lock together with the counter bump, so a reader never sees the new
                // counter paired with the old list.
                lock (m_lock)
                {
                    m_psSeqId++;
                    // cache created for performance
                    m_sequences = m_seqr.GetSequences();
                    Array.Sort(m_sequences, (e1, e2) => (e2.Priority - e1.Priority));
                }
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="ctx"></param>
            void OnPage(HttpContext ctx)
            {
                // produce the output
                int psSeqId;
                SequenceImpl[] sequences;
                // Copies the counter and the array reference under the lock, then reads sequence
                // properties without holding it.
                lock (m_lock)
                {
                    psSeqId = m_psSeqId;
                    sequences = m_sequences;
                }
                var psSequences = new List<PsSequencePage.PsSequence>();
                int iSeq = 0;
                foreach (SequenceImpl sequence in sequences)
                {
                    // have to be careful, in case cues change on the fly
                    long pos = sequence.Position;
                    long seqlen = sequence.Length;
                    // Position and length count millionths of a second, and multiplying by ten
                    // gives 100-ns ticks; e.g. 3,725,000,000 becomes 1:02:05.
                    TimeSpan ts = TimeSpan.FromTicks(pos * 10);
                    TimeSpan tsEof = TimeSpan.FromTicks(seqlen * 10);
                    // Days are folded into hours so long times aren't cut short: 93,600 seconds
                    // shows 26:00:00, not 2:00:00.
                    int hours = ts.Hours;
                    if (ts.Days > 0)
                        hours += ts.Days * 24;
                    int hoursEof = tsEof.Hours;

                    if (tsEof.Days > 0)
                        hoursEof += tsEof.Days * 24;
                    var cues = sequence.GetPropertyValue(Sequence.PropertyCues);
                    var psCues = new List<PsSequencePage.PsCue>();
                    if (cues != null)
                    {
                        // Each cue gives its ID, display name and a last-item flag, and is
                        // released once those have been read.
                        for (int ic = 0; ic < cues.Count; ic++)
                        {
                            var cue = cues[ic];
                            psCues.Add(new PsSequencePage.PsCue(cue.ID.ToString(), cue.GetPropertyValue(BaseContentClass.PropertyDisplayName), ic == cues.Count - 1));
                            cue.Release();
                        }
                    }
                    // The time text is 'position; length', and the integer fields are whole
                    // seconds, truncated. Opacity is cast to int the same way, and the cue name is
                    // sent only while the sequence is active.
                    psSequences.Add(
                        new PsSequencePage.PsSequence(
                            sequence.ID.ToString(),
                            sequence.GetPropertyValue(BaseContentClass.PropertyDisplayName),
                            sequence.GetPropertyValue(Sequence.PropertyPlaybackState).ToString(),
                            sequence.IsActive ? sequence.CueName : string.Empty,
                            psCues, 
                            $"{hours}:{ts.Minutes:D2}:{ts.Seconds:D2}; {hoursEof}:{tsEof.Minutes:D2}:{tsEof.Seconds:D2}", 
                            (int)(sequence.Position / 1000000), 
                            (int)(sequence.Length / 1000000), 
                            sequence.GetPropertyValue(Sequence.PropertyFinishing), 
                            (int)sequence.Opacity,
                            iSeq == sequences.Length - 1));
                    iSeq++;
                }

                PsSequencePage spage = new PsSequencePage(psSeqId, psSequences);
                string jsonResult = spage.ProduceOutput();
                // Written directly with the sequences content type instead of being returned as a
                // page.
                ctx.SendAndClose(jsonResult, Loc.Strings.BrowserUiSequencesContentType);
            }

            private readonly Torverex.Content.Model.RuntimeContent m_content;
            private readonly Torverex.OldRenderEngine.Sequencer.Engine.Sequencer m_seqr;
            /// <summary>
            /// Revision counter, raised under m_lock on list, cue or priority changes and sent with
            /// each status response.
            /// </summary>
            private int m_psSeqId;
            /// <summary>
            /// Cached sequences, highest priority first, replaced whole on a list change and
            /// re-sorted in place on a priority change.
            /// </summary>
            private Torverex.OldRenderEngine.Sequencer.Engine.SequenceImpl[] m_sequences;

            /// <summary>
            /// Guards m_psSeqId and m_sequences between the event handlers and OnPage.
            /// </summary>
            private readonly object m_lock = new object();
        }
    }
