using System;
using System.IO;

namespace A
{
    /// <summary>
    ///     Content-Range Header
    /// </summary>
    internal class HttpContentRange
    {
        private readonly string _contentRange;
        private readonly long _count;

        private readonly FileInfo _file;
        private readonly bool _isSatifisfiable;

        private readonly long _offset;


        /// <summary>
        ///     Standartkonstructor
        /// </summary>
        /// <param name="start">Start der Teilanfrage</param>
        /// <param name="end">Ende der Teilanfrage</param>
        /// <param name="file">Referenz zur Datei</param>
        /// <exception cref="ArgumentNullException">
        ///     Wenn Start und End null ist
        /// </exception>
        internal HttpContentRange(long? start, long? end, FileInfo file)
        {
            if (null == start && null == end)
            {
                throw new ArgumentNullException(WSW.P(318242), WSW.P(318257));
            }

            if (null == file)
            {
                throw new ArgumentNullException(WSW.P(138816));
            }

            // Last and Offset
            if (null == start) //If Start is null, then end is NOT null!
            {
                _offset = file.Length - end.GetValueOrDefault();
                _offset = 0 > _offset ? 0 : _offset; //Min wert erzwingen; -1 == RFC konformität
            }
            else
            {
                _offset = start.Value;
                _isSatifisfiable = file.Length > start.Value;
            }

            // Count
            if (null == end) // If NULL and start is NOT null -> manual calculation
            {
                _count = file.Length - Offset;
            }
            else if (null == start)
            {
                _count = file.Length > end.Value ? end.Value : file.Length;
                _isSatifisfiable = true;
            }
            // Receive the Part of the File even if its out of Index
            else if (end.Value < file.Length)
            {
                _count = end.Value - Offset + 1;
            }
            else
            {
                _count = file.Length - Offset;
            }

            if (1 > Count) // If byt Count is 0 -> an HttpRange is Not satisfiable!
            {
                _isSatifisfiable = false;
            }

            _file = file;
            _contentRange = string.Format(WSW.P(318346), Offset, End, File.Length);
        }


        /// http://www.w3.org/Protocols/rfc2068/rfc2068 [chapter 14.16]
        ///     Content-Range = "Content-Range" ":" content-range-spec content-range-spec      = byte-content-range-spec /
        ///     other-content-range-spec byte-content-range-spec = bytes-unit SP byte-range-resp-spec "/" ( instance-length | "*" )
        ///     byte-range-resp-spec = (first-byte-pos "-" last-byte-pos) | "*" instance-length = 1*DIGIT  --
        public string ContentRange => _contentRange;


        /// <summary>
        ///     Anzahl der Bytes des Bereiches/Range
        ///     Nützlich beim Auslesen des MemoryStreams
        /// </summary>
        public long Count => _count;


        /// <summary>
        ///     Referenz zur Anfragenden Datei
        /// </summary>
        public FileInfo File => _file;

        /// <see cref="Offset" />
        public long Start => Offset;
        /// <summary>
        ///     Indiziert ob der Bereich gültig bzw. in der Datei überhaupt gefunden werden kann oder ob der HttpRange_NOT_Sattisfiable
        ///     werden muss.
        /// </summary>
        public bool IsSatifisfiable => _isSatifisfiable;

        /// <see cref="Offset" />
        public long End => Offset + Count - 1;

        /// <summary>
        ///     Offset wo die Datei beginnen soll
        /// </summary>
        /// <remarks>
        ///     [Offset, Offset+Count]
        /// </remarks>
        public long Offset => _offset;


        /// <summary>
        ///     Statische Konstruktor zum erstellen einer ContentRange
        /// </summary>
        /// <param name="range">
        ///     Bytes=0-499
        /// </param>
        /// <param name="file">
        ///     Referenz zur Datei auf die sich der Bereich bezieht.
        /// </param>
        /// <returns>
        ///     Instanz des Bereichs also der HttpContentRange oder null falls nicht geparst werden kann
        /// </returns>
        public static HttpContentRange Parse(string range, FileInfo file)
        {
            HttpContentRange result = null;
            var br = range?.Split('-');

            if (2 == br?.Length) // there are only two possible parts: start and end
            {
                long? start = null, end = null;
                var error = false; // Finale boolean zur indikation des Parsefehler 
                // ---- Start ------------

                if (!string.IsNullOrEmpty(br[0]))
                {
                    long val; // value from the Parse Call?

                    // We parse the value
                    if (!(error = !long.TryParse(br[0], out val)))
                    {
                        start = val; // Datenübernahme nach Parsecall
                    }
                }

                // ---- End ---------------
                if (!error && !string.IsNullOrWhiteSpace(br[1]))
                {
                    long val;
                    if (!(error = !long.TryParse(br[1], out val)))
                    {
                        end = val;
                    }
                }


                // ---- Result -------------
                if (!error)
                {
                    if (start.HasValue || end.HasValue)
                    {
                        if (false == start.HasValue || false == end.HasValue || end.Value >= start.Value)
                        {
                            result = new HttpContentRange(start, end, file);
                        }
                    }
                }
            }


            return result;
        }


        /// <summary>
        ///     Wichtig FileStream muss der aktuellen Ressource zugehörig sein ressoure kann auch ein fremde Datei mit einem anderem
        ///     Content Type sein.
        /// </summary>
        /// <param name="fileStream"></param>
        /// <param name="output"></param>
        public void Write(FileStream fileStream, Stream output)
        {
            Write(fileStream, output, new byte[4096]);
        }

        /// <summary>
        ///     Schreibt die einzelne Datei innerhalb des angegebenem Ranges
        /// </summary>
        /// <param name="fileStream">
        ///     Dateistream mit dessen Hilfe der genau abgegrenzter
        ///     Inhalt extrahiert werden soll
        /// </param>
        /// <param name="output">
        ///     Output Stream der die Anfrage beantworted (HttpResponse)
        /// </param>
        /// <param name="buffer">
        ///     optionaler Buffer
        /// </param>
        public void Write(FileStream fileStream, Stream output, byte[] buffer)
        {
            if (null == fileStream)
            {
                throw new ArgumentNullException(WSW.P(318003));
            }

            if (null == output)
            {
                throw new ArgumentNullException(WSW.P(318016));
            }

            if (null == buffer)
            {
                throw new ArgumentNullException(WSW.P(318039));
            }

            if (0 == buffer.Length)
            {
                throw new ArgumentException(WSW.P(318052));
            }

            if (fileStream.Name != File.FullName)
            {
                throw new ArgumentException(WSW.P(318143));
            }

            if (0 < Count) // Bytes odder nicht? bzw schreiben nur falls Bytes vorhanden sind ansonsten kann OOM ausgelöst werden
            {
                fileStream.Seek(Start,
                    SeekOrigin.Begin); // Springe nun dort wo die Datei beginnen soll ==> Set the filetStream Position/Beginn des Parts
                var remainder =
                    Count; // Noch zu Lesende Menge -  das variable remainding wird immer derichenrig zurückgezogen um wird erst nach dem vollständigem lesen 0 sein. also EOF

                // Ich versuche hier die ganze zeit die remainder 0 zu bekommen also solange bis Datei ausgelesen wurde
                while (0 < remainder) // read as long there are remaining bytes
                {
                    var buflen = fileStream.Read(buffer, 0, // Zwecks remainder < buffer.Length <== last part may be smaller!
                        buffer.Length < remainder ? buffer.Length : (int)remainder);
                    if (0 == buflen) // Dateiende erreicht, keine weiteren Bytes lesbar
                    {
                        break;
                    }
                    output.Write(buffer, 0, buflen); // Schreibe in den Output state die der Buffer gerade an inhalt hat
                    remainder -= buflen; // Ziehe die Anzahl der Bytes aus dem remaindingcounter zurück.
                }
            }
        }
    }
}
