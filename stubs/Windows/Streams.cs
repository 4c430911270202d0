// Stand-in for Windows.Storage.Streams over .NET streams and byte arrays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Storage.Streams
{
    public enum InputStreamOptions : uint { None = 0, Partial = 1, ReadAhead = 2 }
    public enum UnicodeEncoding { Utf8 = 0, Utf16LE = 1, Utf16BE = 2 }
    public enum ByteOrder { LittleEndian = 0, BigEndian = 1 }

    public partial interface IBuffer
    {
        uint Capacity { get; }
        uint Length { get; set; }
    }

    /// <summary>A window on a byte array.</summary>
    public sealed partial class Buffer : IBuffer
    {
        internal byte[] Data { get; }
        internal int Offset { get; }
        uint length_;

        public Buffer(uint capacity) : this(new byte[capacity], 0, (int)capacity, 0) { }

        internal Buffer(byte[] data, int offset, int capacity, int length)
        {
            Data = data; Offset = offset; Capacity = (uint)capacity; length_ = (uint)length;
        }

        public uint Capacity { get; }
        public uint Length
        {
            get => length_;
            set { if (value > Capacity) throw new ArgumentException("Length exceeds capacity"); length_ = value; }
        }
    }

    public partial interface IInputStream : IDisposable
    {
        IAsyncOperationWithProgress<IBuffer, uint> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options);
    }

    public partial interface IOutputStream : IDisposable
    {
        IAsyncOperationWithProgress<uint, uint> WriteAsync(IBuffer buffer);
        IAsyncOperation<bool> FlushAsync();
    }

    public partial interface IRandomAccessStream : IInputStream, IOutputStream
    {
        ulong Size { get; set; }
        ulong Position { get; }
        bool CanRead { get; }
        bool CanWrite { get; }
        void Seek(ulong position);
    }

    /// <summary>A Windows Runtime stream over a .NET stream (files, memory, datagrams).</summary>
    public partial class RandomAccessStreamOverStream : IRandomAccessStream
    {
        internal Stream Stream { get; }

        internal RandomAccessStreamOverStream(Stream stream) { Stream = stream; }

        public ulong Size { get => (ulong)Stream.Length; set => Stream.SetLength((long)value); }
        public ulong Position => (ulong)Stream.Position;
        public bool CanRead => Stream.CanRead;
        public bool CanWrite => Stream.CanWrite;
        public void Seek(ulong position) => Stream.Position = (long)position;

        public IAsyncOperationWithProgress<IBuffer, uint> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options)
        {
            return AsyncInfo.Run<IBuffer, uint>((token, progress) =>
            {
                // The cast means this stub accepts only its own Buffer class, and any other
                // IBuffer fails with InvalidCastException. The Windows stream reads into any
                // IBuffer.
                var b = (Buffer)buffer;
                int want = (int)Math.Min(count, b.Capacity), got = 0, n;
                while (got < want && (n = Stream.Read(b.Data, b.Offset + got, want - got)) > 0)
                {
                    got += n;
                    if (options == InputStreamOptions.Partial) break;
                }
                b.Length = (uint)got;
                return Task.FromResult<IBuffer>(b);
            });
        }

        public IAsyncOperationWithProgress<uint, uint> WriteAsync(IBuffer buffer)
        {
            return AsyncInfo.Run<uint, uint>((token, progress) =>
            {
                var b = (Buffer)buffer;
                Stream.Write(b.Data, b.Offset, (int)b.Length);
                return Task.FromResult(b.Length);
            });
        }

        public IAsyncOperation<bool> FlushAsync() => AsyncInfo.Now(() => { Stream.Flush(); return true; });

        public void Dispose() => Stream.Dispose();
    }

    public sealed partial class InMemoryRandomAccessStream : RandomAccessStreamOverStream
    {
        public InMemoryRandomAccessStream() : base(new MemoryStream()) { }
    }

    /// <summary>Reads from a stream into its own buffer (LoadAsync), then hands out values.</summary>
    public sealed partial class DataReader : IDisposable
    {
        IInputStream stream_;
        readonly List<byte> buffer_ = new List<byte>();

        public DataReader(IInputStream inputStream) { stream_ = inputStream; }

        internal DataReader(byte[] loaded) { buffer_.AddRange(loaded); }

        public InputStreamOptions InputStreamOptions { get; set; }
        public UnicodeEncoding UnicodeEncoding { get; set; }
        public ByteOrder ByteOrder { get; set; } = ByteOrder.BigEndian;
        public uint UnconsumedBufferLength => (uint)buffer_.Count;

        public IAsyncOperation<uint> LoadAsync(uint count)
        {
            return AsyncInfo.Run(async token =>
            {
                var b = new Buffer(count);
                await stream_.ReadAsync(b, count, InputStreamOptions);
                buffer_.AddRange(b.ToArray());
                return b.Length;
            });
        }

        byte[] Take(int n)
        {
            if (n > buffer_.Count) throw new InvalidOperationException("Not enough data loaded");
            var a = buffer_.GetRange(0, n).ToArray();
            buffer_.RemoveRange(0, n);
            return a;
        }

        public void ReadBytes(byte[] value) => Take(value.Length).CopyTo(value, 0);

        public IInputStream DetachStream() { var s = stream_; stream_ = null; return s; }

        public void Dispose() { stream_?.Dispose(); stream_ = null; }
    }

    /// <summary>Collects values in its own buffer; StoreAsync writes them to the stream in one write.</summary>
    public sealed partial class DataWriter : IDisposable
    {
        IOutputStream stream_;
        readonly MemoryStream buffer_ = new MemoryStream();

        public DataWriter() { }
        public DataWriter(IOutputStream outputStream) { stream_ = outputStream; }

        public UnicodeEncoding UnicodeEncoding { get; set; }
        public ByteOrder ByteOrder { get; set; } = ByteOrder.BigEndian;

        public void WriteBytes(byte[] value) => buffer_.Write(value, 0, value.Length);
        public void WriteByte(byte value) => buffer_.WriteByte(value);
        public void WriteBuffer(IBuffer buffer) => WriteBytes(buffer.ToArray());

        public void WriteBuffer(IBuffer buffer, uint start, uint count)
        {
            // The same cast applies here: only this stub's Buffer is accepted, whereas Windows
            // takes any IBuffer. start and count index into that window, so with an Offset of 4,
            // start 2 and count 3, bytes 6 to 8 of Data are copied.
            var b = (Buffer)buffer;
            buffer_.Write(b.Data, b.Offset + (int)start, (int)count);
        }

        public void WriteInt16(short value)
        {
            var a = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian != (ByteOrder == ByteOrder.LittleEndian)) Array.Reverse(a);
            WriteBytes(a);
        }

        public IAsyncOperation<uint> StoreAsync()
        {
            return AsyncInfo.Run(async token =>
            {
                var a = buffer_.ToArray();
                buffer_.SetLength(0);
                if (a.Length > 0) await stream_.WriteAsync(a.AsBuffer());
                return (uint)a.Length;
            });
        }

        public IAsyncOperation<bool> FlushAsync() => stream_.FlushAsync();

        public IOutputStream DetachStream() { var s = stream_; stream_ = null; return s; }

        public void Dispose() { stream_?.Dispose(); stream_ = null; }
    }
}
