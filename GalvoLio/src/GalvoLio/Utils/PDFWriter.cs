/*
 * Builds a PDF file one JPEG page at a time. It streams bytes through a DataWriter and records
 * each object's byte offset for the cross-reference table. StartFile must come first; it truncates
 * the target and writes the header. Each InsertImage call copies a JPEG into a DCTDecode image
 * object, and EndPage adds a content stream and a page object whose parent is a shared Pages
 * object. EndFile then writes the Pages object, a catalog, an info dictionary, the xref table and
 * trailer, and closes the stream. Object numbers are positions in m_ObjList, so offsets must be
 * appended in the order objects are written.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Windows.Storage;
using Windows.Storage.Streams;
using System.IO;
using Windows.Graphics.Imaging;
using Windows.Storage.Pickers;
using Windows.Storage.Search;
using System.Threading.Tasks;
using System.Globalization;
using System.Runtime.InteropServices.WindowsRuntime;

namespace GalvoLio.Utils
{
    public class PDFWriter
    {
        /// <summary>
        /// Output stream of the file in progress; null means no file is open, which Save,
        /// InsertImage and EndFile check before writing.
        /// </summary>
        protected IRandomAccessStream m_fp = null;
        DataWriter m_writer = null;
        /// <summary>
        /// Byte offset of each object, where index i holds object i+1; a 0 entry is a placeholder
        /// that EndFile fills in later.
        /// </summary>
        protected List<ulong> m_ObjList = null;
        protected uint m_width = 0;
        protected uint m_height = 0;
        /// <summary>
        /// Object number of the current image; 0 means its JPEG header was never parsed, and
        /// EndPage then writes nothing.
        /// </summary>
        protected int m_obj = 0;
        /// <summary>
        /// Object number reserved for the Pages tree, 0 until the first page is finished.
        /// </summary>
        protected int m_pages_obj = 0;
        /// <summary>
        /// Accumulates " N 0 R" references for the Kids array; starts null, which string
        /// concatenation treats as empty.
        /// </summary>
        protected string m_pageList = null;
        protected int m_imageNumber = 0;

        protected Windows.Storage.StorageFile _doc = null;

        protected IBuffer ToBuffer(string s)
        {
            byte[] d = System.Text.Encoding.UTF8.GetBytes(s);
            return d.AsBuffer();
        }

        private const string PDF_IMAGE_HEADER = "<</Type /XObject /Subtype /Image /Name /Im{0} /Width {1} /Height {2} /Length {3} /ColorSpace {4} /BitsPerComponent 8 /Filter [ /DCTDecode ] >> stream\r";

        private const string PDF_IMAGE_FOOTER_1 = "<< /Length {0} \r>>\rstream\r{1}endstream\rendobj\r";
        private const string PDF_IMAGE_FOOTER_2 = "<<\r/Type /Page\r/MediaBox [0 0 {0} {1}]\r";
        private const string PDF_IMAGE_FOOTER_3 = "/Parent {0} 0 R \r/Rotate 0 /Resources <<\r/ProcSet [/PDF /ImageC /ImageB /ImageI]\r/XObject <<\r/Im{1} {2} 0 R\r >>\r >>\r/Contents [ {3} 0 R\r]\r>>\rendobj\r";

        private const string PDF_ENDFILE_1 = "{0} 0 obj\r<<\r/Type /Pages\r/Kids [{1}]\r/Count {2}\r>>\rendobj\r";
        private const string PDF_ENDFILE_2 = "<<\r/Type /Catalog\r/Pages {0} 0 R  \r>>\rendobj\r";
        private const string PDF_ENDFILE_3 = "<< /Creator ()\r/CreationDate ()\r/Author ()\r/Producer ()\r/Title ()\r/Subject ()\r>>\rendobj\r";
        private const string PDF_ENDFILE_4 = "xref\r0 {0}\r0000000000 65535 f \r{1}trailer\r<<\r/Size {2}\r/Root {3} 0 R\r/Info {4} 0 R\r>>\rstartxref\r{5}\r%%EOF\r";

        /// <summary>
        /// StoreAsync commits the DataWriter's buffered bytes to m_fp, so Position covers
        /// everything written so far; without it recorded offsets would lag behind.
        /// </summary>
        protected async Task<UInt64> CurrentStreamPosition()
        {
            await m_writer.StoreAsync();
            return m_fp.Position;
        }

        /// <summary>
        /// Commits and flushes pending bytes, detaches the writer from the stream, disposes the
        /// stream and nulls m_fp, so a second call does nothing.
        /// </summary>
        protected async Task Save()
        {
            if (m_fp != null)
            {
                await m_writer.StoreAsync();
                await m_writer.FlushAsync();
                m_writer.DetachStream();
                m_fp.Dispose();
                m_fp = null;
            }
        }

        public async Task StartFile(StorageFile file)
        {
            if (m_fp != null)
            {
                await Save();
            }

            _doc = file;

            m_fp = await file.OpenAsync(FileAccessMode.ReadWrite);
            // Setting Size to 0 truncates any existing contents. m_ObjList is reset to null and
            // recreated lazily by AddObj.
            m_fp.Size = 0;
            m_writer = new DataWriter(m_fp);
            m_ObjList = null;
            m_pages_obj = 0;
            m_pageList = null;
            m_imageNumber = 0;

            m_writer.WriteBuffer(ToBuffer("%PDF-1.3\r"));
        }

        /// <summary>
        /// Records the current offset before writing the object header, and uses the new list count
        /// as the object number; with two offsets already stored, the next call writes "3 0 obj"
        /// and returns 3.
        /// </summary>
        protected async Task<int> AddObj(int gen_num)
        {
            if (m_ObjList == null)
            {
                m_ObjList = new List<ulong>();
            }

            m_ObjList.Add(await this.CurrentStreamPosition());

            string s = m_ObjList.Count.ToString() + " " + gen_num.ToString() + " obj\r";
            m_writer.WriteBuffer(ToBuffer(s));
            return m_ObjList.Count;
        }

        /// <summary>
        /// Returns true only when a page was added. On an exception, a JPEG whose header is never
        /// parsed, or no open file, it closes the output and tries to delete the document, so
        /// StartFile is needed again.
        /// </summary>
        public async Task<bool> InsertImage(StorageFile file)
        {
            bool bRet = false;
            System.IO.Stream jpg;
            BitmapDecoder dec;
            try
            {
                using (IRandomAccessStream stream = await file.OpenAsync(FileAccessMode.Read))
                {
                    jpg = stream.AsStreamForRead();
                    dec = await BitmapDecoder.CreateAsync(stream);
                    uint width = dec.PixelWidth;
                    uint height = dec.PixelHeight;

                    // A reported DPI of 0 falls back to the display's logical DPI.
                    int dpi = System.Convert.ToInt32(dec.DpiX);
                    if (dpi == 0)
                        dpi = (int)Windows.Graphics.Display.DisplayInformation.GetForCurrentView().LogicalDpi;

                    if (m_fp != null)
                    {
                        m_width = width;
                        m_height = height;
                        m_imageNumber++;
                        m_obj = 0;

                        // The whole file length becomes /Length because the JPEG bytes are copied
                        // unchanged.
                        long l = jpg.Length;
                        jpg.Seek(0, System.IO.SeekOrigin.Begin);

                        byte[] buff = new byte[1024];
                        MemoryStream mem = new MemoryStream();
                        bool bStart = false;
                        long nTotal = 0;
                        int nDepth;

                        // Chunks are buffered in mem until FindBitDepth reports a positive depth;
                        // then the object header is written, followed by the buffered bytes, and
                        // later chunks go straight to the writer. If no depth is ever found, m_obj
                        // stays 0 and EndPage returns false.
                        while (nTotal < l)
                        {
                            int n = jpg.Read(buff, 0, 1024);
                            nTotal += n;
                            if (n == 0)
                                break;

                            if (bStart)
                            {
                                m_writer.WriteBuffer(buff.AsBuffer(), 0, (uint)n);
                            }
                            else
                            {
                                mem.Write(buff, 0, n);
                                nDepth = FindBitDepth(mem.ToArray());
                                if (nDepth > 0)
                                {
                                    m_obj = await AddObj(0);
                                    // A depth of 24 (three 8-bit components) selects DeviceRGB;
                                    // any other positive depth, such as 8 from one component,
                                    // selects DeviceGray.
                                    m_writer.WriteBuffer(ToBuffer(String.Format(PDF_IMAGE_HEADER, m_imageNumber.ToString(), m_width.ToString(), m_height.ToString(), l.ToString(), ((nDepth == 24) ? "/DeviceRGB" : "/DeviceGray"))));
                                    m_writer.WriteBytes(mem.ToArray());
                                    mem.Dispose();
                                    bStart = true;
                                }
                            }
                        }
                        m_writer.WriteBuffer(ToBuffer("endstream\rendobj\r"));

                        bRet = await EndPage(dpi);
                    }
                }
            }
            catch (Exception)
            {
            }

            if (bRet == false)
            {
                await Save();
                try
                {
                    await _doc.DeleteAsync();
                }
                catch { }
            }
            return bRet;
        }

        /// <summary>
        /// Walks JPEG segments from the FFD8 start marker, jumping by each segment's length to the
        /// next FF marker. At a baseline FFC0 frame it returns the component count times 8; byte
        /// idx+9 follows the 2-byte marker, 2-byte length, precision byte and 2-byte height and
        /// width. A return of 0 means more bytes are needed, and -1 means not a JPEG or a misplaced
        /// marker. Example: a first segment of length 16 moves idx from 4 to 20; FF C0 there with
        /// buff[29]=3 gives 24.
        /// </summary>
        int FindBitDepth(byte[] buff)
        {
            if (buff.Length > 11 && buff[0] == 0xff && buff[1] == 0xd8)
            {
                int nJumpBytes = buff[4] * 256 + buff[5];
                int idx = 4;
                while (idx < buff.Length)
                {
                    idx += nJumpBytes;
                    if (idx + 9 >= buff.Length)
                        return 0; // Need more data
                    if (buff[idx] != 0xff)
                        return -1;    // Error
                    if (buff[idx + 1] == 0xc0)
                    {
                        return buff[idx + 9] * 8;
                    }
                    else
                    {
                        // Skips the 2-byte marker so idx points at the length field, which the
                        // next pass adds.
                        idx += 2;
                        nJumpBytes = buff[idx] * 256 + buff[idx + 1];
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Converts pixels to points at 72 per inch: 1200 px at 300 dpi gives 288.00. It writes a
        /// content stream that scales the image through the cm matrix, then a page object.
        /// </summary>
        private async Task<bool> EndPage(double dpi)
        {
            bool bRet = false;
            double dWidth = (double)m_width * 72.0f / dpi;
            double dHeight = (double)m_height * 72.0f / dpi;
            if (m_obj > 0)
            {
                string sImage =
                    "q " + dWidth.ToString("F2", CultureInfo.InvariantCulture) + " 0 0 " +
                   dHeight.ToString("F2", CultureInfo.InvariantCulture) + " 0.00 0.00 cm 1 g /Im" +
                    m_imageNumber.ToString() + " Do Q\r";

                int imgContents = await AddObj(0);
                // /Length uses the character count, which equals the byte count because the string
                // is ASCII.
                m_writer.WriteBuffer(ToBuffer(String.Format(PDF_IMAGE_FOOTER_1, sImage.Length, sImage)));

                int pageObj = await AddObj(0);

                // The MediaBox is rounded up to whole points.
                m_writer.WriteBuffer(ToBuffer(String.Format(PDF_IMAGE_FOOTER_2, Math.Ceiling(dWidth), Math.Ceiling(dHeight))));

                if (m_pages_obj == 0)
                {
                    // Reserves the Pages object number with a 0 offset; EndFile overwrites it once
                    // that object is actually written.
                    m_ObjList.Add(0);
                    m_pages_obj = m_ObjList.Count;
                }
                m_pageList += " " + pageObj.ToString() + " 0 R";

                m_writer.WriteBuffer(ToBuffer(String.Format(PDF_IMAGE_FOOTER_3, m_pages_obj.ToString(), m_imageNumber.ToString(), m_obj.ToString(), imgContents)));

                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// The closing structures are written only if at least one page was finished; Save runs
        /// either way.
        /// </summary>
        public async Task EndFile()
        {
            if (m_fp != null && m_pages_obj > 0)
            {
                int nImgCount = m_imageNumber;

                UInt64 objPos = await this.CurrentStreamPosition();
                // Fills the reserved placeholder with the offset where the Pages object is written
                // now.
                m_ObjList[m_pages_obj - 1] = objPos;
                m_writer.WriteBuffer(ToBuffer(String.Format(PDF_ENDFILE_1, m_pages_obj.ToString(), m_pageList, nImgCount.ToString())));

                int catalog = await AddObj(0);
                m_writer.WriteBuffer(ToBuffer(String.Format(PDF_ENDFILE_2, m_pages_obj.ToString())));

                int creator = await AddObj(0);
                m_writer.WriteBuffer(ToBuffer(PDF_ENDFILE_3));

                UInt64 xrefPos = await this.CurrentStreamPosition();
                // Each offset becomes a 10-digit zero-padded entry with generation 00000 and type
                // n, in object-number order.
                string xref = m_ObjList.Aggregate((String)null, (current, val) => current + val.ToString("0000000000", CultureInfo.InvariantCulture) + " 00000 n \r");
                // /Size is the object count plus one for the free entry 0; startxref points at the
                // offset where the xref table begins.
                m_writer.WriteBuffer(ToBuffer(String.Format(PDF_ENDFILE_4, m_ObjList.Count + 1, xref, m_ObjList.Count + 1, catalog, creator, xrefPos)));
            }
            await Save();
        }
    }
}
