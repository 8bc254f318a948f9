namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
    /// <summary>
    /// Keys of Photoshop descriptors (classes, keys and enumerated values): the four characters of
    /// the key as the file holds them, read as a little-endian integer. Class and Object stand for
    /// the two string keys ("C", "obj ") that GrdFile reads by length.
    /// </summary>
    internal enum DescriptorKey
    {
        Class = 1,

        Object = 2,

        /// <summary>'null': the class of the file's root descriptor</summary>
        Null = 0x6C6C756E,

        /// <summary>'GrdL': the list of gradients in the root descriptor</summary>
        GradientList = 0x4C647247,

        /// <summary>'Grdn': gradient descriptor class</summary>
        Gradient = 0x6E647247,

        /// <summary>'Grad': key of a gradient wrapped in another gradient descriptor</summary>
        Grad = 0x64617247,

        /// <summary>'GrdF': enumeration of the gradient form</summary>
        GradientForm = 0x46647247,

        /// <summary>'CstS': gradient form: colour and transparency stops</summary>
        CustomStops = 0x53747343,

        /// <summary>'ClNs': gradient form: colour noise</summary>
        ColorNoise = 0x734E6C43,

        /// <summary>'Nm  '</summary>
        Name = 0x20206D4E,

        /// <summary>'Intr': smoothness of a custom-stops gradient, 0..4096</summary>
        Interpolation = 0x72746E49,

        /// <summary>'Clrs'</summary>
        Colors = 0x73726C43,

        /// <summary>'Trns'</summary>
        Transparency = 0x736E7254,

        /// <summary>'RndS'</summary>
        RandomSeed = 0x53646E52,

        /// <summary>'ShTr'</summary>
        ShowTransparency = 0x72546853,

        /// <summary>'VctC'</summary>
        VectorColor = 0x43746356,

        /// <summary>'Smth'</summary>
        Smoothness = 0x68746D53,

        /// <summary>'ClrS'</summary>
        ColorModel = 0x53726C43,

        /// <summary>'Mnm '</summary>
        Minimum = 0x206D6E4D,

        /// <summary>'Mxm '</summary>
        Maximum = 0x206D784D,

        /// <summary>'Clrt': colour stop descriptor class</summary>
        ColorStop = 0x74726C43,

        /// <summary>'TrnS': transparency stop descriptor class</summary>
        TransparencyStop = 0x536E7254,

        /// <summary>'Clr '</summary>
        Color = 0x20726C43,

        /// <summary>'Type'</summary>
        Type = 0x65707954,

        /// <summary>'Lctn'</summary>
        Location = 0x6E74634C,

        /// <summary>'Mdpn'</summary>
        Midpoint = 0x6E70644D,

        /// <summary>'Opct'</summary>
        Opacity = 0x7463704F,

        /// <summary>'UsrS': colour stop type: a colour of its own</summary>
        UserStop = 0x53727355,

        /// <summary>'FrgC': colour stop type: the foreground colour</summary>
        ForegroundColor = 0x43677246,

        /// <summary>'BckC': colour stop type: the background colour</summary>
        BackgroundColor = 0x436B6342,

        /// <summary>'RGBC'</summary>
        RgbColor = 0x43424752,

        /// <summary>'CMYC'</summary>
        CmykColor = 0x43594D43,

        /// <summary>'HSBC'</summary>
        HsbColor = 0x43425348,

        /// <summary>'Grsc'</summary>
        Grayscale = 0x63737247,

        /// <summary>'LbCl'</summary>
        LabColor = 0x6C43624C,

        /// <summary>'BkCl'</summary>
        BookColor = 0x6C436B42,

        /// <summary>'Rd  '</summary>
        Red = 0x20206452,

        /// <summary>'Grn '</summary>
        Green = 0x206E7247,

        /// <summary>'Bl  '</summary>
        Blue = 0x20206C42,

        /// <summary>'Cyn '</summary>
        Cyan = 0x206E7943,

        /// <summary>'Mgnt'</summary>
        Magenta = 0x746E674D,

        /// <summary>'Ylw '</summary>
        Yellow = 0x20776C59,

        /// <summary>'Blck'</summary>
        Black = 0x6B636C42,

        /// <summary>'H   ': hue of an HSB colour</summary>
        H = 0x20202048,

        /// <summary>'Strt'</summary>
        Saturation = 0x74727453,

        /// <summary>'Brgh'</summary>
        Brightness = 0x68677242,

        /// <summary>'Gry '</summary>
        Gray = 0x20797247,

        /// <summary>'Lmnc'</summary>
        Luminance = 0x636E6D4C,

        /// <summary>'A   '</summary>
        A = 0x20202041,

        /// <summary>'B   '</summary>
        B = 0x20202042,

        /// <summary>'Bk  ': colour book of a book colour</summary>
        Book = 0x20206B42,
    

        /// <summary>Location, as A/TransparencyStop.cs names it.</summary>
        WE = Location,

        /// <summary>Midpoint, as A/TransparencyStop.cs names it.</summary>
        DS = Midpoint,

        /// <summary>Opacity, as A/TransparencyStop.cs names it.</summary>
        NS = Opacity,

        /// <summary>Red, as A/RgbColor.cs names it.</summary>
        GE = Red,

        /// <summary>Green, as A/RgbColor.cs names it.</summary>
        OE = Green,

        /// <summary>Blue, as A/RgbColor.cs names it.</summary>
        UE = Blue,

        /// <summary>Luminance, as A/LabColor.cs names it.</summary>
        QQ = Luminance,

        /// <summary>A, as A/LabColor.cs names it.</summary>
        EE = A,

        /// <summary>B, as A/LabColor.cs names it.</summary>
        BR = B,

        /// <summary>Book, as PhotoshopColor.cs names it.</summary>
        BookName = Book,

        /// <summary>Name, as PhotoshopColor.cs names it.</summary>
        ColorName = Name,

        /// <summary>The string key "bookID", which GrdFile does not read.</summary>
        BookId = 3,

        /// <summary>The string key "bookKey", which GrdFile does not read.</summary>
        BookKey = 4,
    }
}
