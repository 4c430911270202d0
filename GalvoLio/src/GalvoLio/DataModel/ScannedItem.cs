using System;
using System.Threading.Tasks;
using GalvoLio.Utils;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace GalvoLio.DataModel
{
    public class ScannedItem : ViewModels.ViewModelBase, IDisposable
    {
        private bool disposed;
        private Guid _guid = new Guid();
        /// <summary>
        /// Only the path is stored. Name and Image stay null, no image is loaded, and the render
        /// height is 0.
        /// </summary>
        public ScannedItem(string imagePath, DataType colorGray) : base(null)
        {
            DataType = colorGray;
            Saved = false;
            
            _imagePath = imagePath;
        }
        /// <summary>
        /// ScannedItem Constructor
        /// </summary>
        /// <param name="file">Source Image File</param>
        /// <param name="colorGray">Datatype</param>
        /// <param name="renderHeight">Image Scale</param>
        /// <param name="rotation">Rotation 0,90,180,270</param>
        /// <param name="guid">GUID serialiation</param>
        /// <param name="dpi">DPI for size calculation</param>
        /// <param name="pixelWidth">Pixel Width</param>
        /// <param name="pixelHeight">Pixel Height</param>
        public ScannedItem(StorageFile file, DataType colorGray, int renderHeight = 0, int rotation = 0, string guid = null, int dpi = 0, int pixelWidth = 0, int pixelHeight = 0) : base(null)
        {
            DataType = colorGray;
            Saved = false;
            _imagePath = file.Path;
            _imageName = file.Name;

            // A renderHeight of 0 means the current window height is used.
            if (renderHeight != 0)
                _renderHeight = renderHeight;
            else
                _renderHeight = (int)(Window.Current.Bounds.Height);
            _rotation = rotation;
            Loaded = false;
            SetImageFromFile(file);
            if (guid == null)
                _guid = Guid.NewGuid();
            else
                _guid = Guid.Parse(guid);
            // A value of 0 means size text falls back to pixels until UpdateWidthHeight reads the
            // file.
            Dpi = dpi;
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
        }
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Delete the temporary image file, saved or not (saving copies it elsewhere)
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if(!disposed)
            {
                if(disposing)
                {
                    try
                    {
                        StorageFile file = null;
                        // The file is looked up by name in LocalFolder, so Path is not used. If
                        // the lookup fails, reading t1.Result throws inside the continuation and
                        // Wait rethrows it, which the empty catch swallows.
                        ApplicationData.Current.LocalFolder.GetFileAsync(_imageName).AsTask().ContinueWith(t1 => { file = t1.Result; }).Wait();
                        if(file!=null)
                            file.DeleteAsync().AsTask().Wait();
                        _image = null;
                    }
                    catch (Exception)
                    {

                    }
                }
                // Set even when cleanup threw, so any later call does nothing.
                disposed = true;
            }
        }
        /// <summary>
        /// Has this image been saved?
        /// </summary>
        public bool Saved { get; set; }
        /// <summary>
        /// DataType (e.g. Color, Gray)
        /// </summary>
        public DataType DataType { get; set; }
        /// <summary>
        /// Flag to indicate if the image has been loaded
        /// </summary>
        public bool Loaded { get; set; }
        /// <summary>
        /// Display Item Width (Calculated from Scale)
        /// </summary>
        private double _width;
        public double Width
        {
            get { return _width; }
            set
            {
                SetProperty(ref _width, value);
            }
        }
        /// <summary>
        /// Display Item Height (Calculated from Scale)
        /// </summary>
        private double _height;
        public double Height
        {
            get { return _height; }
            set
            {
                SetProperty(ref _height, value);
            }
        }
        /// <summary>
        /// User Defined Description
        /// </summary>
        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                SetProperty(ref _description, value);
            }
        }
        /// <summary>
        /// String representation of the item
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (Dpi != 0)
                return string.Format("{0:F2} x {1:F2}", (double)PixelWidth / (double)Dpi, (double)PixelHeight / (double)Dpi);
            return string.Format("{0} x {1}", PixelWidth, PixelHeight);
        }
        /// <summary>
        /// Width of underlying scanned image in pixels
        /// </summary>
        public int PixelWidth { get; private set; }
        /// <summary>
        /// Height of underlying scanned image in pixels
        /// </summary>
        public int PixelHeight { get; private set; }
        /// <summary>
        /// Dpi of the underlying scanned image (0 if not specified)
        /// </summary>
        public int Dpi { get; private set; }
        private BitmapImage _image;
        /// <summary>
        /// Set displayed image from file
        /// </summary>
        /// <param name="file"></param>
        private void SetImageFromFile(StorageFile file)
        {
            _imageName = file.Name;
            _imagePath = file.Path;
            var imageUri = new Uri(_imagePath);
            var image = new BitmapImage();
            // Caps the decoded size at the render height, which by default is the window height,
            // rather than full scan resolution.
            if (_renderHeight > 0)
                image.DecodePixelHeight = _renderHeight;
            // The first image is replaced only once decoding succeeds. Loaded turns true here and
            // not when UriSource is assigned.
            image.ImageOpened += (s, e) =>
            {
                //Need to replace the BitmapImage to get the image to render properly
                _image = image;
                OnPropertyChanged(() => Image);
                Loaded = true;
            };
            
            // Must be set before UriSource, because assigning UriSource starts the load. Ignoring
            // the cache makes a reload of the same path pick up pixels rewritten by Rotate.
            image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            image.UriSource = imageUri;
            _image = image;
        }
        /// <summary>
        /// Get the file path for the underlying image file
        /// </summary>
        public string Path { get { return _imagePath; } }
        /// <summary>
        /// Get the file name for the underlying image file
        /// </summary>
        public string Name { get { return _imageName; } }
        /// <summary>
        /// Get the specified rendering height for images
        /// </summary>
        public int RenderHeight { get { return _renderHeight; } }
        /// <summary>
        /// Get the GUID for the ScannedItem
        /// </summary>
        public Guid Guid { get { return _guid; } }
        private string _imagePath;
        private string _imageName;
        private int _rotation;
        private readonly int _renderHeight;

        /// <summary>
        /// Rotation starts at 0 and can be 90,180,270
        /// 
        /// Each rotation is relative to the prior rotation
        /// </summary>
        /// <param name="rotation"></param>
        /// <returns></returns>
        public async Task Rotate(int rotation)
        {
            var file = await ApplicationData.Current.LocalFolder.GetFileAsync(_imageName);
            await ImageTools.RotateToFile(file, rotation);
            // Needed because a 90 or 270 degree turn swaps the pixel width and height.
            await UpdateWidthHeight();
            // Rotate rewrites the file in place and keeps the same Uri. Clearing and then
            // restoring UriSource, with a notification after each step, makes the bound view
            // decode the file again.
            Uri imgSave = _image.UriSource;
            _image.UriSource = null;
            OnPropertyChanged(()=>Image);
            _image.UriSource = imgSave;
            OnPropertyChanged(()=>Image);
        }
        /// <summary>
        /// Crop the image
        /// </summary>
        /// <param name="point">A point defining the crop rectangle origin</param>
        /// <param name="size">A rectangle defining the crop rectangle size</param>
        /// <returns></returns>
        public async Task Crop(Point point, Size size)
        {
            var file = await ApplicationData.Current.LocalFolder.GetFileAsync(_imageName);
            await ImageTools.CropToFile(file, point, size);
            var croppedFile = await ApplicationData.Current.LocalFolder.CreateFileAsync(ImageTools.GetRandomImageFilename(), CreationCollisionOption.GenerateUniqueName);
            //The crop does not actually write the file to the source file
            await file.MoveAndReplaceAsync(croppedFile);
            SetImageFromFile(croppedFile);
            await UpdateWidthHeight();
        }
        /// <summary>
        /// Image to render - rotation corrected
        /// </summary>
        public ImageSource Image { get { return _image; } }
        /// <summary>
        /// Duplicate this image into a new ScannedItem with a new GUID
        /// </summary>
        /// <returns>New ScannedItem</returns>
        public async Task<ScannedItem> Duplicate()
        {
            var file = await ApplicationData.Current.LocalFolder.GetFileAsync(_imageName);
            var copyFile = await ApplicationData.Current.LocalFolder.CreateFileAsync(ImageTools.GetRandomImageFilename(), CreationCollisionOption.GenerateUniqueName);
            await file.CopyAndReplaceAsync(copyFile);
            // A null guid makes the copy get a new GUID. Its Dpi and pixel sizes stay 0 until
            // UpdateWidthHeight runs on it.
            return new ScannedItem(copyFile, DataType, RenderHeight, _rotation, null);
        }
        /// <summary>
        /// Get a file which represents the image in its original size - doesn't respond to rotation setting
        /// </summary>
        /// <returns></returns>
        public async Task<StorageFile> GetRenderedFile()
        {
            return await ApplicationData.Current.LocalFolder.GetFileAsync(_imageName);
        }
        /// <summary>
        /// Update the width & height properties from a metadata read from the backing file
        /// </summary>
        /// <returns></returns>
        public async Task UpdateWidthHeight()
        {
            var file = await ApplicationData.Current.LocalFolder.GetFileAsync(_imageName);
            var stream = await file.OpenAsync(FileAccessMode.ReadWrite);
            try
            {
                var decoder = await BitmapDecoder.CreateAsync(stream);
                PixelWidth = (int)decoder.PixelWidth;
                PixelHeight = (int)decoder.PixelHeight;
                // Only the horizontal DPI is kept, truncated to int. ToString applies it to both
                // axes.
                Dpi = (int)decoder.DpiX;
                // Overwrites any user text with the size string.
                Description = ToString();
            }
            finally
            {
                // Runs even if the file cannot be decoded as an image, so the stream is always
                // released.
                stream.Dispose();
            }
        }
        /// <summary>
        /// Standard method to change a property
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="storage"></param>
        /// <param name="value"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            // Returns false without a notification when the value is unchanged.
            if (Object.Equals(storage, value)) return false;
            storage = value;
            OnPropChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Scale this image up or down relative to native size
        /// </summary>
        /// <param name="scale"></param>
        public void Scale(double scale)
        {
            var minNode = Math.Min(PixelHeight, PixelWidth);
            if (minNode * scale < 50)
                scale = scale * (50 / (minNode*scale));
            Height = scale * PixelHeight;
            Width = scale * PixelWidth;
        }
    }
}
