/*
 * Serves a playlist web page, a JSON feed of sequence state, and POST commands that control the
 * sequencer's sequences. The constructor fills a snapshot of the sequences, sorted by descending
 * priority, and subscribes to sequencer list changes and content property changes. Both handlers
 * bump a shared nonce and refresh or re-sort that array under _lock. GetPages sends POSTs of the
 * form sequences/{guid}/{action}[/{value}] to playback calls, GET "changes" to SendChanges, and
 * any other GET to the rendered page. SendChanges copies the nonce and the array under the lock
 * and builds its JSON outside it.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Net;

using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.MelleVio;

using SympholightCore.Http.Core;

namespace A
{
    internal sealed class NextLevelPlaylistController: IMenuModule
    {
        public NextLevelPlaylistController(RuntimeContent content, Sequencer sequencer)
        {
            _content = content;
            _sequencer = sequencer;

            _title = @"Playlists";
            _uri = @"playlists";

            // Filling the snapshot before subscribing means _sequences is never null when a
            // request or content event arrives.
            this.OnSequenceListChanged(_sequencer, EventArgs.Empty);
            _sequencer.SequenceListChanged += this.OnSequenceListChanged;
            content.PropertyChanged += this.OnContentPropertyChanged;
        }

        public string Title => _title;

        public string Uri => _uri;

        public bool ReadsFormData => false;

        public MenuResult[] GetPages(HttpContext context, Menu menu, string url, bool hasUsers, NameValueCollection formData)
        {
            // Strips the module's own "/playlists" prefix, so "/playlists/sequences/{guid}/stop"
            // becomes "/sequences/{guid}/stop".
            url = url.Replace(@"/" + Uri, String.Empty);

            int sepIdx = url.IndexOf('?');
            if (sepIdx > -1)
            {
                url = url.Substring(0, sepIdx);
            }

            if (context.Request.HttpMethod == HttpMethod.Post)
            {
                // Empty entries are dropped, so the leading slash left by the prefix removal
                // yields ["sequences", guid, action, optional value].
                var parts = url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                var success = false;

                if (parts.Length >= 3 && parts[0] == @"sequences")
                {
                    Guid seqGuid;

                    // A malformed GUID, an unknown ID, or an object that is not a SequenceImpl all
                    // leave seq null, and the request ends in a 404.
                    var seq = Guid.TryParse(parts[1], out seqGuid) ? _content.GetInstance(seqGuid, false) as SequenceImpl : null;
                    if (seq != null)
                    {
                        switch (parts[2])
                        {
                            case @"play-pause":
                            {
                                // Resumes a paused sequence; otherwise it calls Play.
                                if (seq.IsPaused)
                                {
                                    seq.Resume();
                                }
                                else
                                {
                                    seq.Play();
                                }

                                success = true;
                                break;
                            }
                            case @"pause":
                            {
                                // Toggles between the paused and resumed states instead of only
                                // pausing.
                                if (seq.IsPaused)
                                {
                                    seq.Resume();
                                }
                                else
                                {
                                    seq.Pause();
                                }

                                success = true;
                                break;
                            }
                            case @"stop":
                            {
                                seq.Stop();
                                success = true;
                                break;
                            }
                            case @"previous":
                            {
                                seq.PreviousCue(1500000);
                                success = true;
                                break;
                            }
                            case @"next":
                            {
                                seq.GoToNextCue();
                                success = true;
                                break;
                            }
                            case @"goto":
                            {
                                // A missing or unresolvable cue ID is ignored, but the request
                                // still answers success with "{}".
                                if (parts.Length >= 4)
                                {
                                    var cue = Guid.TryParse(parts[3], out seqGuid) ? _content.GetInstance(seqGuid, false) as SequenceCueImpl : null;
                                    if (cue != null)
                                    {
                                        seq.GoToCue(cue);
                                    }
                                }

                                success = true;
                                break;
                            }
                            case @"set-loop":
                            {
                                if (parts.Length >= 4)
                                {
                                    // Only the exact value "stop" passes true; any other fourth
                                    // segment passes false.
                                    seq.SetFinish(parts[3] == @"stop");
                                }

                                success = true;
                                break;
                            }
                            case @"set-opacity":
                            {
                                float opacity;

                                // The current opacity is passed as the parser's fallback value,
                                // and the opacity is assigned only when parsing reports success.
                                if (parts.Length >= 4 && Torverex.Base.Data.Serialization.FloatSerializer.Instance.ParseTextValue(parts[3], true, seq.Opacity, out opacity))
                                {
                                    seq.Opacity = opacity;
                                }

                                success = true;
                                break;
                            }
                            case @"set-progress":
                            {
                                long progressInSec;

                                if (parts.Length >= 4 && Torverex.Base.Data.Serialization.LongSerializer.Instance.ParseTextValue(parts[3], true, 0, out progressInSec))
                                {
                                    // The value is given in seconds and multiplied by 1,000,000,
                                    // which matches SendChanges dividing Position by 1,000,000 to
                                    // report seconds. For example, 90 becomes 90,000,000.
                                    seq.Position = progressInSec * 1000000;
                                }

                                success = true;
                                break;
                            }
                        }
                    }
                }

                // An unknown action, too few segments, or an unresolved sequence all leave success
                // false and produce a 404.
                if (success)
                {
                    context.SendAndClose(@"{}", @"application/json");
                }
                else
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound, null);
                }
            }
            else
            {
                // The changes feed and the POST branch write the response themselves, so both fall
                // through to HandledResults instead of returning a page.
                if (url == @"changes")
                {
                    context.Response.AddHeader(@"Server-Sent-Events", @"a");
                    this.SendChanges(context);
                }
                else
                {
                    var html = new PlaylistViewTemplate();
                    html.Q(EHC.H(270633));
                    var htmlTextRaw = html.H();

                    return new MenuResult[]
                    {
                        new PageResult(@"Playlists", htmlTextRaw, HttpStatusCode.OK, null),
                    };
                }
            }

            return ContentManager.HandledResults;
        }

        private void OnContentPropertyChanged(Object sender, ValueEventArgs<RuntimeProperty> e)
        {
            // A change to any object's cue list bumps the nonce without re-sorting, because the
            // order depends only on priority.
            if (e.Value.Description == Sequence.PropertyCues)
            {
                lock (_lock)
                {
                    _listNonce++;
                }
            }

            if (e.Value.Description == Sequence.PropertyPriority)
            {
                lock (_lock)
                {
                    _listNonce++;

                    // The comparison puts higher priority first: priorities 5 and 2 give 2 - 5 <
                    // 0, so 5 sorts ahead of 2.
                    Array.Sort(_sequences, (x, y) => y.Priority - x.Priority);
                }
            }
        }

        private void OnSequenceListChanged(Object sender, EventArgs e)
        {
            lock (_lock)
            {
                _listNonce++;

                // The array is replaced rather than edited, so SendChanges can keep an older
                // reference it copied under the lock.
                _sequences = _sequencer.GetSequences();

                Array.Sort(_sequences, (x, y) => y.Priority - x.Priority);
            }
        }

        private void SendChanges(HttpContext context)
        {
            int nonce;
            SequenceImpl[] sequences;

            // Only the nonce and the array reference are read under the lock; the JSON is built
            // outside it from that snapshot.
            lock (_lock)
            {
                nonce = _listNonce;
                sequences = _sequences;
            }

            var seqs = new System.Collections.Generic.List<SympholightCore.Templates.SequenceListTemplate.SequenceEntry>();

            for (int i = 0; i < sequences.Length; i++)
            {
                var s = sequences[i];
                // Position and Length are multiplied by 10 to become TimeSpan ticks. For example,
                // a Position of 90,000,000 gives 900,000,000 ticks, which is 90 seconds and
                // formats as 0 h 1 min 30 s.
                var progressInUs = s.Position * 10;
                var lengthInUs = s.Length * 10;
                var pts = TimeSpan.FromTicks(progressInUs);
                var lts = TimeSpan.FromTicks(lengthInUs);
                var ph = pts.Hours;
                // TimeSpan.Hours wraps at 24, so whole days are folded back in: a 26-hour length
                // has Days 1 and Hours 2, and lh becomes 26.
                if (pts.Days > 0)
                {
                    ph += pts.Days * 24;
                }
                var lh = lts.Hours;
                if (lts.Days > 0)
                {
                    lh += lts.Days * 24;
                }

                var cues = s.GetPropertyValue(Sequence.PropertyCues);
                var cueList = new System.Collections.Generic.List<SympholightCore.Templates.SequenceListTemplate.CueEntry>();

                if (cues != null)
                {
                    for (int j = 0; j < cues.Count; j++)
                    {
                        var cue = cues[j];
                        // The final flag is true only for the last cue in the list. Each cue is
                        // released once its ID and name have been read.
                        cueList.Add(new SympholightCore.Templates.SequenceListTemplate.CueEntry(cue.ID.ToString(), cue.GetPropertyValue(BaseContentClass.PropertyDisplayName), (j == (cues.Count - 1))));
                        cue.Release();
                    }
                }

                seqs.Add(new SympholightCore.Templates.SequenceListTemplate.SequenceEntry(
                        s.ID.ToString(),
                        s.GetPropertyValue(BaseContentClass.PropertyDisplayName),
                        s.GetPropertyValue(Sequence.PropertyPlaybackState).ToString(),
                        (s.IsActive ? s.CueName : String.Empty),
                        cueList,
                        String.Format(EHC.H(277553), ph, pts.Minutes, pts.Seconds, lh, lts.Minutes, lts.Seconds),
                        (int)(s.Position / 1000000),
                        (int)(s.Length / 1000000),
                        s.GetPropertyValue(Sequence.PropertyFinishing),
                        (int)s.Opacity,
                        (i == (sequences.Length - 1))));
            }

            var obj = new SympholightCore.Templates.SequenceListTemplate(nonce, seqs);

            context.SendAndClose(obj.TransformText(), @"application/json");
        }

        private readonly object _lock = new object();

        private readonly RuntimeContent _content;

        private readonly Sequencer _sequencer;

        private readonly string _title;
        private readonly string _uri;

        /// <summary>
        /// Bumped on every list, cue or priority change and sent with each feed response, so equal
        /// values mean no such change happened between two responses.
        /// </summary>
        private int _listNonce;
        private SequenceImpl[] _sequences;
    }
}
