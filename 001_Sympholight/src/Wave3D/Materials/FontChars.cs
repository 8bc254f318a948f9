namespace Sympholight.Wave3D.Materials
{
    /// <summary>
    /// Font chars indexing on the texture.
    /// </summary>
    public enum FontChars
    {
        /// <summary>
        /// None char (ascii char #219) - clearing char.
        /// </summary>
        None = -1,

        /// <summary>
        /// Digit 0.
        /// </summary>
        D0 = 0,

        /// <summary>
        /// Digit 1.
        /// </summary>
        D1 = 1,

        /// <summary>
        /// Digit 2.
        /// </summary>
        D2 = 2,

        /// <summary>
        /// Digit 3.
        /// </summary>
        D3 = 3,

        /// <summary>
        /// Digit 4.
        /// </summary>
        D4 = 4,

        /// <summary>
        /// Digit 5.
        /// </summary>
        D5 = 5,

        /// <summary>
        /// Digit 6.
        /// </summary>
        D6 = 6,

        /// <summary>
        /// Digit 7.
        /// </summary>
        D7 = 7,

        /// <summary>
        /// Digit 8.
        /// </summary>
        D8 = 8,

        /// <summary>
        /// Digit 9.
        /// </summary>
        D9 = 9,

        /// <summary>
        /// Letter A.
        /// </summary>
        A = 10,

        /// <summary>
        /// Letter B.
        /// </summary>
        B = 11,

        /// <summary>
        /// Letter C.
        /// </summary>
        C = 12,

        /// <summary>
        /// Letter D.
        /// </summary>
        D = 13,

        /// <summary>
        /// Letter E.
        /// </summary>
        E = 14,

        /// <summary>
        /// Letter F.
        /// </summary>
        F = 15,

        /// <summary>
        /// Letter G.
        /// </summary>
        G = 16,

        /// <summary>
        /// Letter H.
        /// </summary>
        H = 17,

        /// <summary>
        /// Letter I.
        /// </summary>
        I = 18,

        /// <summary>
        /// Letter J.
        /// </summary>
        J = 19,

        /// <summary>
        /// Letter K.
        /// </summary>
        K = 20,

        /// <summary>
        /// Letter L.
        /// </summary>
        L = 21,

        /// <summary>
        /// Letter M.
        /// </summary>
        M = 22,

        /// <summary>
        /// Letter N.
        /// </summary>
        N = 23,

        /// <summary>
        /// Letter O.
        /// </summary>
        O = 24,

        /// <summary>
        /// Letter P.
        /// </summary>
        P = 25,

        /// <summary>
        /// Letter Q.
        /// </summary>
        Q = 26,

        /// <summary>
        /// Letter R.
        /// </summary>
        R = 27,

        /// <summary>
        /// Letter S.
        /// </summary>
        S = 28,

        /// <summary>
        /// Letter T.
        /// </summary>
        T = 29,

        /// <summary>
        /// Letter U.
        /// </summary>
        U = 30,

        /// <summary>
        /// Letter V.
        /// </summary>
        V = 31,

        /// <summary>
        /// Letter W.
        /// </summary>
        W = 32,

        /// <summary>
        /// Letter X.
        /// </summary>
        X = 33,

        /// <summary>
        /// Letter Y.
        /// </summary>
        Y = 34,

        /// <summary>
        /// Letter Z.
        /// </summary>
        Z = 35,

        /// <summary>
        /// Dot (ascii char #254) .
        /// </summary>
        Dot = 36,

        /// <summary>
        /// Comma (ascii char #253) .
        /// </summary>
        Comma = 37,

        /// <summary>
        /// Colon (ascii char #251).
        /// </summary>
        Colon = 38,

        /// <summary>
        /// Hash (ascii char #158).
        /// </summary>
        Hash = 39
    }
}
