namespace GalvoLio
{
    /// <summary>
    /// A scan resolution, horizontal and vertical, in dots per inch. Compared by value, so lists
    /// of resolutions can be searched with Contains.
    /// </summary>
    public struct Res : System.IEquatable<Res>
    {
        public int x, y;

        public bool Equals(Res other) { return x == other.x && y == other.y; }
        public override bool Equals(object obj) { return obj is Res && Equals((Res)obj); }
        public override int GetHashCode() { return x * 31 + y; }
        public override string ToString() { return x + "x" + y; }
    }
}
