namespace GalvoLio
{
    /// <summary>
    /// A scan resolution, horizontal and vertical, in dots per inch. A struct compares its fields,
    /// so lists of resolutions can be searched with Contains.
    /// </summary>
    public struct Res
    {
        public int x, y;
    }
}
