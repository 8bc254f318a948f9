/*
 * Holds the design-time and runtime content that every ContentObjectDataType reads, set together
 * by Init and reset to null by Clear; between those calls property creation and parsing can
 * succeed. It also caches data type instances so each content class maps to one instance, with a
 * shared unfiltered instance for null.
 */
using Torverex.Content.Model;
using System.Collections.Generic;

namespace SympholightCore.Content.Workflow
{
    internal static class ContentObjectDataTypeDynamicInstanceSource
    {
        private static DesignTimeContent s_DesignTimeContent;
        private static RuntimeContent s_RuntimeContent;

        public static DesignTimeContent DesignTimeContent
        {
            get { return s_DesignTimeContent; }
            private set { s_DesignTimeContent = value; }
        }
        public static RuntimeContent RuntimeContent
        {
            get { return s_RuntimeContent; }
            private set { s_RuntimeContent = value; }
        }

        /// <summary>
        /// Filled lazily by GetType; entries are never removed, not even by Clear.
        /// </summary>
        private static readonly Dictionary<ContentClass, ContentObjectDataType> TypeInstances = new Dictionary<ContentClass, ContentObjectDataType>();
        private static readonly ContentObjectDataType UnFilteredContentClassInstance = new ContentObjectDataType(null);

        public static ContentObjectDataType UnfilteredType
        {
            get { return UnFilteredContentClassInstance; }
        }

        /// <summary>
        /// A null class returns the unfiltered instance; otherwise the cached instance, created and
        /// stored on first request, so repeated calls with one class give the same object.
        /// </summary>
        public static ContentObjectDataType GetType(ContentClass contentClass)
        {
            if (contentClass == null)
            {
                return UnfilteredType;
            }

            ContentObjectDataType existing;
            if (TypeInstances.TryGetValue(contentClass, out existing))
            {
                return existing;
            }

            existing = new ContentObjectDataType(contentClass);
            TypeInstances.Add(contentClass, existing);
            return existing;
        }

        /// <summary>
        /// Replaces both content references; either may be null, which makes the dependent methods
        /// fail or return false.
        /// </summary>
        internal static void Init(DesignTimeContent designTimeContent, RuntimeContent runtimeContent)
        {
            DesignTimeContent = designTimeContent;
            RuntimeContent = runtimeContent;
        }

        internal static void Clear()
        {
            DesignTimeContent = null;
            RuntimeContent = null;
        }
    }
}
