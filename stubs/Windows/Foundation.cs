// Stand-in for Windows.Foundation: async operations over Task, geometry structs, delegates.
using System;

namespace Windows.Foundation
{
    public enum AsyncStatus { Started = 0, Completed = 1, Canceled = 2, Error = 3 }

    public enum PropertyType { Single = 5 }

    public delegate void AsyncActionCompletedHandler(IAsyncAction asyncInfo, AsyncStatus asyncStatus);
    public delegate void AsyncOperationCompletedHandler<TResult>(IAsyncOperation<TResult> asyncInfo, AsyncStatus asyncStatus);
    public delegate void AsyncOperationProgressHandler<TResult, TProgress>(IAsyncOperationWithProgress<TResult, TProgress> asyncInfo, TProgress progressInfo);
    public delegate void AsyncOperationWithProgressCompletedHandler<TResult, TProgress>(IAsyncOperationWithProgress<TResult, TProgress> asyncInfo, AsyncStatus asyncStatus);
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public partial interface IAsyncInfo
    {
        uint Id { get; }
        AsyncStatus Status { get; }
        Exception ErrorCode { get; }
        void Cancel();
        void Close();
    }

    public partial interface IAsyncAction : IAsyncInfo
    {
        AsyncActionCompletedHandler Completed { get; set; }
        void GetResults();
    }

    public partial interface IAsyncOperation<TResult> : IAsyncInfo
    {
        AsyncOperationCompletedHandler<TResult> Completed { get; set; }
        TResult GetResults();
    }

    public partial interface IAsyncOperationWithProgress<TResult, TProgress> : IAsyncInfo
    {
        AsyncOperationProgressHandler<TResult, TProgress> Progress { get; set; }
        AsyncOperationWithProgressCompletedHandler<TResult, TProgress> Completed { get; set; }
        TResult GetResults();
    }

    public partial struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public partial struct Size
    {
        /// <summary>
        /// Negative sizes are kept here, by this constructor and by the Width and Height setters,
        /// while the Windows Runtime Size refuses them with ArgumentException.
        /// </summary>
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    /// <summary>As the Windows Runtime's Rect: Empty has infinite X/Y and negative infinite size.</summary>
    public partial struct Rect
    {
        double _x, _y, _w, _h;
        public Rect(double x, double y, double width, double height)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Non-negative size required");
            _x = x; _y = y; _w = width; _h = height;
        }
        public Rect(Point point1, Point point2)
        {
            _x = Math.Min(point1.X, point2.X); _y = Math.Min(point1.Y, point2.Y);
            _w = Math.Abs(point2.X - point1.X); _h = Math.Abs(point2.Y - point1.Y);
        }
        public static Rect Empty => new Rect { _x = double.PositiveInfinity, _y = double.PositiveInfinity, _w = double.NegativeInfinity, _h = double.NegativeInfinity };
        public bool IsEmpty => _w < 0;
        public double X { get => _x; set => _x = value; }
        public double Y { get => _y; set => _y = value; }
        public double Width
        {
            get => _w;
            set { if (value < 0) throw new ArgumentException("Width must be non-negative"); _w = value; }
        }
        public double Height
        {
            get => _h;
            set { if (value < 0) throw new ArgumentException("Height must be non-negative"); _h = value; }
        }
        public double Left => _x;
        public double Top => _y;
        public double Right => IsEmpty ? double.NegativeInfinity : _x + _w;
        public double Bottom => IsEmpty ? double.NegativeInfinity : _y + _h;
        public bool Contains(Point point) => !IsEmpty && point.X >= _x && point.X <= _x + _w && point.Y >= _y && point.Y <= _y + _h;
    }
}
