/*
 * Value type holding a ProPhotoColor and four flags, with two notions of equality. H compares each
 * color channel after scaling it by 255 and truncating to a byte. Equals(NTB) compares the colors
 * with ProPhotoColor.Equals.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls;
using Torverex.Scripting.Compatibility;

namespace A {
    internal struct NTB : IEquatable<NTB> {
        public ProPhotoColor bhm;
        public bool bhn;
        public bool bho;
        public bool I;
        public bool K;

        /// <summary>
        /// Example: alphas 0.5 and 0.501 scale to 127.5 and 127.755, and both truncate to 127, so H
        /// treats them as equal. Equals(object) delegates to H, not to Equals(NTB).
        /// </summary>
        public static bool H(NTB left, NTB right) {
            return (byte)(left.bhm.A * 255f) == (byte)(right.bhm.A * 255f) && (byte)(left.bhm.R * 255f) == (byte)(right.bhm.R * 255f) && (byte)(left.bhm.G * 255f) == (byte)(right.bhm.G * 255f) && (byte)(left.bhm.B * 255f) == (byte)(right.bhm.B * 255f) && left.bhn == right.bhn && left.bho == right.bho && left.I == right.I && left.K == right.K;
        }

        public static bool E(NTB left, NTB right) {
            return !H(left, right);
        }

        public override bool Equals(object obj) {
            return obj is NTB && H(this, (NTB)obj);
        }

        public bool Equals(NTB other) {
            NTB self = this;
            return self.bhm.Equals(other.bhm) && self.bhn == other.bhn && self.bho == other.bho && self.I == other.I && self.K == other.K;
        }

        /// <summary>
        /// Combines the fields with the multiply-by-397-and-XOR pattern, hashing the exact color
        /// rather than its byte-truncated form.
        /// </summary>
        public override int GetHashCode() {
            return (((this.bhm.GetHashCode() * 397 ^ this.bhn.GetHashCode()) * 397 ^ this.bho.GetHashCode()) * 397 ^ this.I.GetHashCode()) * 397 ^ this.K.GetHashCode();
        }
    }
}
