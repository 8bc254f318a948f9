/*
 * Pairs a port identifier with a display name. ToString gives the display name, while ordering and
 * the comparison operators use only the identifier, compared with the invariant culture. The
 * non-generic CompareTo checks the type and then calls the generic one. The operators go through
 * Comparer.Default.
 */
namespace Sympholight.Workflow.ViewModel
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    #endregion

    public sealed class NiceGlassTouchPortIdentifier : IComparable<NiceGlassTouchPortIdentifier>, IComparable
    {
        #region Fields

        private readonly string _niceName;
        private readonly string _identifier;

        #endregion

        #region Constructors

        public NiceGlassTouchPortIdentifier(string identifier, string niceIdentifier)
        {
            _niceName = niceIdentifier;
            _identifier = identifier;
        }

        #endregion

        #region Public Properties

        #region Identifier

        public string Identifier
        {
            get { return _identifier; }
        }

        #endregion

        #endregion

        #region Functions

        public override string ToString()
        {
            return _niceName;
        }

        #region Implementation of IComparable<NiceGlassTouchPortIdentifier>

        /// <summary>
        /// Null sorts first. The display name plays no part, so two instances with the same
        /// identifier compare as 0 even when their names differ. Equals is not overridden, so
        /// equality remains by reference.
        /// </summary>
        public int CompareTo(NiceGlassTouchPortIdentifier other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            if (ReferenceEquals(other, null))
            {
                return 1;
            }

            return string.Compare(Identifier, other.Identifier, StringComparison.InvariantCulture);
        }

        #endregion

        #region Implementation of IComparable

        /// <summary>
        /// Null returns 1 before the same-reference check. A non-null argument of another type
        /// throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return 1;
            }

            if (ReferenceEquals(this, obj))
            {
                return 0;
            }

            if (!(obj is NiceGlassTouchPortIdentifier))
            {
                throw new ArgumentException(@"Object must be of type NiceGlassTouchPortIdentifier");
            }

            return CompareTo((NiceGlassTouchPortIdentifier) obj);
        }

        public static bool operator < (NiceGlassTouchPortIdentifier left, NiceGlassTouchPortIdentifier right)
        {
            // Comparer.Default deals with null operands itself: null orders below any instance,
            // and two nulls compare equal.
            return Comparer<NiceGlassTouchPortIdentifier>.Default.Compare(left, right) < 0;
        }

        public static bool operator > (NiceGlassTouchPortIdentifier left, NiceGlassTouchPortIdentifier right)
        {
            return Comparer<NiceGlassTouchPortIdentifier>.Default.Compare(left, right) > 0;
        }

        public static bool operator <= (NiceGlassTouchPortIdentifier left, NiceGlassTouchPortIdentifier right)
        {
            return Comparer<NiceGlassTouchPortIdentifier>.Default.Compare(left, right) <= 0;
        }

        public static bool operator >= (NiceGlassTouchPortIdentifier left, NiceGlassTouchPortIdentifier right)
        {
            return Comparer<NiceGlassTouchPortIdentifier>.Default.Compare(left, right) >= 0;
        }

        #endregion

        #endregion
    }
}
