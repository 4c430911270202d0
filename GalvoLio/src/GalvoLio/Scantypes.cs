using System;
using System.Collections.Generic;

using Windows.Storage;

namespace GalvoLio
{
    /// <summary>
    /// Where the page is fed from. The values are explicit, so treat them as fixed.
    /// </summary>
    public enum InputSource
    {
        // this enum is used to specify the input source of a scanned document.

        Adf = 0,        // input source is the Automatic Document Feeder
        Flatbed = 1     // input source is the scanner glass
    };

    /// <summary>
    /// How the ADF handles both sides of a sheet. The values are explicit numbers, so do not
    /// reorder them.
    /// </summary>
    public enum AdfDuplexType
    {
        simplex = 0,
        duplexManual = 1,
        duplexMechanical = 2,
        eDuplex = 3
    };

    public enum DataFormat
    {
        Raw,
        JPG,
    };

    public enum DataType
    {
        Color,
        Gray
    };

    public enum CompressionAmount
    {
        Low,
        Medium,
        High
    };

    public enum ContentType
    {
        Photo,
        Document,
        Object3d,
    };

    // bounding box (in du)
    public struct Extent
    {
        /// <summary>
        /// Minimum and maximum bounds on each axis, in the same "du" unit as the comment above.
        /// </summary>
        public int minX, maxX, minY, maxY;
    };

    /// <summary>
    /// What a scanner reports it supports. The lists are reference types, so a copy of this struct
    /// shares them with the original.
    /// </summary>
    public struct ScannerCaps
    {
        public Boolean hasAdf;
        public Boolean hasFlatbed;
        public AdfDuplexType duplexSupport;
        public List<Res> supportedAdfResolutions;
        public Extent extAdfSensor;
        public Extent extAdfDuplex;
        public Extent extAdfInputTray;

        public List<Res> supportedFlatbedResolutions;
        public Extent extFlatbed;

        public List<DataFormat> colorDataFormats;
        public List<DataFormat> greyDataFormats;
        public List<DataType> dataTypes;
    };

    /// <summary>
    /// The values are explicit, so existing numbers keep their meaning if entries are added.
    /// </summary>
    public enum ScanStatus
    {
        OK = 0,
        Canceled = 1,
        MorePagesAvailable = 2,
        InvalidParameter = 3,

        ScanCommunicationFailed = 4,
        ScanUnreachable = 5,
        ScanInUse = 6,

        AdfCoverOpen = 7,
        AdfEmpty = 8,
        AdfJammed = 9,
        /// <summary>
        /// Feeder errors are grouped from 7 to 10.
        /// </summary>
        AdfPickFailure = 10,  // The device failed to pick a sheet or was interrupted by an operation....

        GeneralFailure = 11,
        OutOfMemoryError = 12
    };

    public interface IScanner
    {
        //----------------------------------------------------------------------
        // IsAdfLoaded
        //   determine if documents waiting in the ADF
        // Input:
        //   none
        // Returns:
        //   true if ADF is ok to pickup a sheet of paper and is loaded
        //   false otherwise (no adf is connected as output)
        //   false if the adf is not loaded
        //----------------------------------------------------------------------
        System.Threading.Tasks.Task<Boolean> IsAdfLoaded();

        //----------------------------------------------------------------------
        // ScannerCapabilities propeties
        //----------------------------------------------------------------------
        ScannerCaps ScannerCapabilities { get; }

        //----------------------------------------------------------------------
        // SetScannerParameters
        // Input:
        //   settings (Scan Dialog Options)
        // Returns:
        //   OK if the input is validated against the device caps. The scanner is
        //      ready for scannning.
        //   InvalidParameter if the input is not validated. No scanner state is changed.
        //
        //   !!!!WARNING!! ASYNCHRNOUS!!!
        //----------------------------------------------------------------------
        System.Threading.Tasks.Task<ScanStatus> SetScannerParameters(ScannerParameters settings);

        //----------------------------------------------------------------------
        // GetFinalScanParameters
        // Input:
        //   none
        // Returns:
        //   the Scanner parameters which will be used during scanning.
        //----------------------------------------------------------------------
        ScannerParameters GetFinalScanParameters { get; }

        //----------------------------------------------------------------------
        // Scan
        // Input:
        //   file - StorageFile (in temp dir is a good default).
        //   pageCount - Total number of pages to scan (Zero is ALL PAGES)
        // Returns:
        //      OK if completed scan successfully, check the file for the scanned doc
        //   Canceled if cancelled successfully.
        //      MorePagesAvailable means more pages are available.
        //   InvalidParameter if the input to this function is invalid.
        //      Scanner state unchanged
        //----------------------------------------------------------------------
        System.Threading.Tasks.Task<ScanStatus> Scan(StorageFile outFile, int pageCount);

        //----------------------------------------------------------------------
        // CancelScan
        // Input:
        //   none
        //----------------------------------------------------------------------
        System.Threading.Tasks.Task<ScanStatus> CancelScan();

        //----------------------------------------------------------------------
        // GetScanStatus
        // Input:
        //   none
        //----------------------------------------------------------------------
        System.Threading.Tasks.Task<ScanStatus> GetScanStatus();

        //----------------------------------------------------------------------
        // WaitForIdle
        // Input:
        //   Timeout in miliseconds
        //----------------------------------------------------------------------
        System.Threading.Tasks.Task<ScanStatus> WaitForIdle(int timeout);
    }

    /// <summary>
    /// Raised with the StorageFile of each new scanned page.
    /// </summary>
    public delegate void NewPageAddedEventHandler(object sender, StorageFile e);

    // Define an interface for long-running imagecapture operations; allows derived interfaces to have
    // a single consistent way to talk to their host.
    public interface IWIAScanner : IScanner
    {
        //----------------------------------------------------------------------
        // OnNewPageAdded
        // Generates a PageAdded event with associated StorageFile object.
        //----------------------------------------------------------------------
        event NewPageAddedEventHandler PageAdded;

        //----------------------------------------------------------------------
        // ScanToFolderAsync
        // Input:
        //   folder - the folder where we will move the new file that we scan. 
        //----------------------------------------------------------------------
        System.Threading.Tasks.Task<ScanStatus> ScanToFolderAsync(StorageFolder folder);
    }

    /// <summary>
    /// Carries a status message as a plain string.
    /// </summary>
    public delegate void StatusChangedEventHandler(object sender, String e);
}
