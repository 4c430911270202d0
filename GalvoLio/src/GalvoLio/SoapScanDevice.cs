/*
 * Runs a scan one page per call, reading settings from scansettings_, which must be set before
 * Scan is called. The first call (pageCount 1) checks scanner status and creates a job. Each call
 * then retrieves one image into img, writes it to the output file, and reports MorePagesAvailable
 * while the feeder still holds paper. Subclasses supply the device-specific status, job, retrieval
 * and cancel calls. Setting _cancelflag turns any stage's result into Canceled.
 */
using System;
using System.Threading.Tasks;
using GalvoLio.Utils;
using APIHelperInterface;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;
using System.Xml.Serialization;
using Windows.Storage;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Graphics.Imaging;
using Windows.System.Threading;
using Windows.Foundation;
using Windows.System.UserProfile;

using WelreVik;

namespace GalvoLio
{
    public abstract class SoapScanDevice : SoapBase, IScanner
    {
        protected object scanTicket_;
        protected ScannerParameters scansettings_;
        /// <summary>
        /// Checked before job creation, before retrieval and again at the end; nothing in this
        /// class sets it.
        /// </summary>
        protected bool _cancelflag;
        /// <summary>
        /// Filled by RetrieveImage; Scan clears it before each retrieval so an image left from the
        /// previous page is never written again.
        /// </summary>
        protected byte[] img = null;
        public ScannerParameters GetFinalScanParameters { get { return scansettings_; } }
        protected SoapScanDevice(IAPIHelper apiHelper) : base(apiHelper) { }
        public abstract Task<bool> IsValid();
        public abstract Task<bool> IsAdfLoaded();
        public abstract ScannerCaps ScannerCapabilities { get; }

        public async Task<ScanStatus> Scan(StorageFile outFile, int pageCount)
        {
            using (Logging log = new Logging(this, "Scan"))
            {
                if (_cancelflag) return ScanStatus.Canceled;
                // True for back sides in duplex feeder mode, e.g. pages 2 and 4; page 3 gives
                // false.
                bool duplexEven = (scansettings_.Source == InputSource.Adf && scansettings_.AdfMode != AdfDuplexType.simplex &&
                            (pageCount % 2 == 0));
                var status = ScanStatus.ScanUnreachable;

                // Later pages reuse the job created here, so callers must number pages from 1.
                if (pageCount == 1) //a new scan
                {
                    if ( (status = await GetScanStatus()) != ScanStatus.OK) {
                         Logging.Write("Scanner error: {0}", status.ToString()); return status; 
                    }
                    if ((status = await CreateScanJob()) != ScanStatus.OK)
                    {
                        Logging.Write("Scanner error: {0}", status.ToString()); return status;
                    }
                }

                if (!_cancelflag)
                {
                    img = null;
                    status = await RetrieveImage();
                    //Scan concluded. Now, check to see if any more pages are in the ADF
                    if (img != null && status == ScanStatus.OK && !_cancelflag)
                    {
                        using (IRandomAccessStream stream = await outFile.OpenAsync(FileAccessMode.ReadWrite))
                        {
                            using (DataWriter writer = new DataWriter(stream))
                            {
                                writer.WriteBytes(img);
                                await writer.StoreAsync();
                            }
                        }
                        //Rotate back side of duplexed images
                        if (duplexEven && scansettings_.AdfMode != AdfDuplexType.eDuplex) await ImageTools.RotateToFile(outFile, 180);
                        status = ScanStatus.OK;
                        if (scansettings_.Source == InputSource.Adf)
                        {
                            // When the feeder is empty, one more RetrieveImage call is made and
                            // its result ignored, so status stays OK.
                            if (await IsAdfLoaded()) status = ScanStatus.MorePagesAvailable;
                            else await RetrieveImage();
                        }
                    }
                    else
                    {
                        Logging.Write("Scanner error: {0}", status.ToString());
                    }
                }
                else
                {
                    await CancelScan();
                }

                // A cancel seen at the end overrides any status, even after a page was written.
                if (_cancelflag) status = ScanStatus.Canceled;

                return status;
            }
        }

        /// <summary>
        /// periodically check scanner status til idle
        /// </summary>
        public async Task<ScanStatus> WaitForIdle(int timeout)
        {
            using (Logging log = new Logging(this, "WaitForIdle"))
            {
                var status = ScanStatus.ScanUnreachable;
                // The deadline spans the whole wait, e.g. timeout 5000 stops polling about five
                // seconds after entry.
                var when = DateTime.Now.Add(TimeSpan.FromMilliseconds(timeout));
                while (status != ScanStatus.OK && DateTime.Now < when)
                {
                    // Each poll is also bounded by the full timeout, and the fallback lambda
                    // yields ScanUnreachable when it expires. The 100 ms delay runs after every
                    // poll, including the one that returns OK.
                    status = await TimeoutTask<ScanStatus>.Create(GetScanStatus, timeout, null, () => ScanStatus.ScanUnreachable, "WaitForIdle");
                    await Task.Delay(100);
                }
                return status;
            }
        }
        public abstract Task<ScanStatus> SetScannerParameters(ScannerParameters settings);
        public abstract Task<ScanStatus> CancelScan();
        public abstract Task<ScanStatus> GetScanStatus();
        protected abstract Task<ScanStatus> RetrieveImage();
        protected abstract Task<ScanStatus> CreateScanJob();
    }
}
