/*
 * Builds open-file-dialog filter strings and exposes the known image, video and vector extension
 * names as read-only lists. GetExtensions picks names from the dictionaries by the IT flags, and
 * GetFilter wraps one flag group as a description|patterns entry. GetFileDialogFilter gathers the
 * group entries, one entry per selected extension and a final all-files entry, then drops empty
 * entries and joins the rest with bars.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Torverex.Content;
using Sympholight.MediaLibrary.ViewModel;

namespace A
{
    using System.Collections.Generic;
    
    internal static class MediaFileExtensions
    {
        private static readonly Dictionary<ImageProductExtensionType, string> imageExtensions = new Dictionary<ImageProductExtensionType, string> {{ImageProductExtensionType.Jpg, ImageProductExtensionTypeNames.GetExtension(ImageProductExtensionType.Jpg)},
            {
                ImageProductExtensionType.Jpeg, 
                ImageProductExtensionTypeNames.GetExtension(ImageProductExtensionType.Jpeg)
                },
            {
                ImageProductExtensionType.Png, 
                ImageProductExtensionTypeNames.GetExtension(ImageProductExtensionType.Png)
                },
            {
                ImageProductExtensionType.Bmp, 
                ImageProductExtensionTypeNames.GetExtension(ImageProductExtensionType.Bmp)
            }};

        private static readonly Dictionary<VideoProductExtensionType, string> videoExtensions = new Dictionary<VideoProductExtensionType, string> {{VideoProductExtensionType.Mp4, VideoProductExtensionTypeNames.GetExtension(VideoProductExtensionType.Mp4)},
            {
                VideoProductExtensionType.Avi, 
                VideoProductExtensionTypeNames.GetExtension(VideoProductExtensionType.Avi)
                },
            {
                VideoProductExtensionType.Mov, 
                VideoProductExtensionTypeNames.GetExtension(VideoProductExtensionType.Mov)
                },
            {
                VideoProductExtensionType.Wmv, 
                VideoProductExtensionTypeNames.GetExtension(VideoProductExtensionType.Wmv)
                },
            {
                VideoProductExtensionType.Mkv, 
                VideoProductExtensionTypeNames.GetExtension(VideoProductExtensionType.Mkv)
                },
            {
                VideoProductExtensionType.Mpg, 
                VideoProductExtensionTypeNames.GetExtension(VideoProductExtensionType.Mpg)
            }};

        private static readonly Dictionary<TY, string> vectorExtensions = new Dictionary<TY, string> {{TY.Vector, MediaProductTypeNames.VectorSvg}};

        /// <summary>
        /// Each read builds a new list from the dictionary values, so callers get a fresh read-only
        /// copy and cannot change the dictionaries.
        /// </summary>
        public static ReadOnlyCollection<string> VectorExtensions => vectorExtensions.Values.ToList().AsReadOnly();

        public static ReadOnlyCollection<string> ImageExtensions => imageExtensions.Values.ToList().AsReadOnly();

        public static ReadOnlyCollection<string> VideoExtensions => videoExtensions.Values.ToList().AsReadOnly();

        public static string GetFileDialogFilter() => GetFileDialogFilter(IT.All);

        public static string GetFileDialogFilter(IT a)
        {
            var stringList = new List<string>();

            stringList.Add(GetFilter(IT.Jpg, a, "JPEG (.jpg)|*.jpg"));

            stringList.Add(GetFilter(IT.Png, a, "Portable Network Graphic (.png)|*.png"));

            stringList.Add(GetFilter(IT.Svg, a, "Scalable Vector Graphic (.svg)|*.svg"));
            // These are the extensions for all requested flags together; each one gets its own
            // entry below, in addition to appearing in its group's entry.
            var extensions = GetExtensions(a);

            // For an extension string e this yields upper(e)|*.lower(e);*e, so the pattern half
            // holds the lowercase form after a dot and then e as given.
            stringList.AddRange(extensions.Select(it => it.ToUpperInvariant() + "|*." + it.ToLowerInvariant() + ";*" + it));

            stringList.Add("All files (*.*)|*.*");
            
            // GetFilter returns an empty string for groups whose flag was not requested; removing
            // those keeps Join from producing empty pairs such as ||.
            stringList = stringList.Where(it => !string.IsNullOrEmpty(it)).ToList();
            // Each entry already holds description|pattern, so joining with bars gives the flat
            // description|pattern|description|pattern form. For example, with only IT.Png
            // requested, the JPEG and SVG entries are empty and dropped, leaving the PNG group
            // entry, one entry for the PNG extension, and All files (*.*)|*.*.
            return string.Join("|", stringList);
        }

        /// <summary>
        /// Returns "" unless the requested flags include the group flag; otherwise appends the
        /// group's extensions to the description's patterns, giving description|patterns.
        /// </summary>
        private static string GetFilter(IT a, IT b, string d)
        {
            var e = new StringBuilder();
            if (b.HasFlag(a))
            {
                var l = GetExtensions(a);
                // The semicolon joins the description's own pattern to the generated ones: with d
                // ending in |*.png and one extension p, the result ends |*.png;*.p, with p
                // lowercased.
                e.Append(d + ";");
                e.Append(string.Join(";", l.Select(it => "*." + it.ToLowerInvariant())));
            }
            return e.ToString();
        }

        private static List<string> GetExtensions(IT a)
        {
            var b = new List<string>();
            // The Jpg flag picks the JPEG extensions and Png the PNG one, so the description
            // passed to GetFilter matches the patterns it gets.
            if (a.HasFlag(IT.Jpg))
            {
                b.Add(imageExtensions[ImageProductExtensionType.Jpg]);
                b.Add(imageExtensions[ImageProductExtensionType.Jpeg]);
            }
            if (a.HasFlag(IT.Png))
            {
                b.Add(imageExtensions[ImageProductExtensionType.Png]);
            }
            if (a.HasFlag(IT.Svg))
            {
                // Svg adds the vector list, which holds the single VectorSvg name.
                b.AddRange(VectorExtensions);
            }
            return b;
        }
    }
}
