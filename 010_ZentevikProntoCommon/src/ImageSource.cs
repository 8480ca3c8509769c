/*
 * Holds one encoded image as raw bytes in a MemoryStream and decodes it into a Bitmap only when
 * Valid is first read after a load. Each From* loader first calls Cleanup to drop the old bytes,
 * bitmap and thumbnail, then fills memBuffer and raises ImageChanged at least once. Size, Width,
 * Height, the Draw overloads and GetImageData take the bufferaccess mutex and go through Valid,
 * which decodes on demand and accepts only BMP, PNG, JPEG and GIF. Saving writes the stored bytes
 * unchanged, re-encodes 16-bit images as 24-bit, or converts with ConvertAndSave. Thumbnails are
 * built on request, and the last one is cached and reused while the requested size matches.
 */
using System;
using System.Threading;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Resources;

namespace Zentevik.Pronto.Common
{
    /// <summary>
    /// A bitmap image held as a private memory stream, loaded from
    /// an image file on disk, a stream, an assembly resource or a bitmap.
    /// </summary>
    public class ImageSource : IDisposable
    {
        /// <summary>
        /// Names the GDI+ formats by GUID match for Format, and picks the encoder in ConvertAndSave
        /// and the extension in FormatFileExtension. Undefined stands for an image that is not
        /// valid or matches no GUID. Neither MemoryBMP nor Undefined has an extension or a case in
        /// ConvertAndSave's switch.
        /// </summary>
        public enum enumImageFormat
        {
            Undefined,
            BMP,
            PNG,
            GIF,
            JPEG,
            ICON,
            TIFF,
            MemoryBMP,
            WMF,
            EMF,
            EXIF
        }

        /// <summary>
        /// Raised by the loaders and by ConstructImage when decoding fails. On several failure
        /// paths it fires once on the early return and again from the finally block, so a
        /// subscriber may see more than one event per load.
        /// </summary>
        public event EventHandler ImageChanged;
        /// <summary>
        /// Monitor lock taken only around graphics.DrawImage, always inside the bufferaccess mutex.
        /// </summary>
        private object drawlock = new object();

        /// <summary>
        /// Guards memBmp and memBuffer for the size, draw and data calls, and Cleanup takes it before
        /// it disposes them, so a load never frees the image under a draw. The thread that holds a
        /// Mutex can acquire it again, and Draw and DrawBestFit depend on that when they read Size
        /// while already holding it.
        /// </summary>
        private Mutex bufferaccess = new Mutex();
        /// <summary>
        /// The encoded image bytes and the source of truth for the image; Valid is false while it
        /// is null or empty. SaveOriginal, AreTheSame and GetImageData read its array through
        /// GetBuffer, so it is always created with a MemoryStream constructor that exposes its
        /// buffer.
        /// </summary>
        private MemoryStream memBuffer;
        /// <summary>
        /// Decoded form of memBuffer, built by ConstructImage or cloned in FromBitmap. It stays
        /// null after a byte load until Valid is first read.
        /// </summary>
        private Bitmap memBmp;
        /// <summary>
        /// Last thumbnail made by Thumbnail, kept until a request of a different size or Cleanup
        /// disposes it.
        /// </summary>
        private Bitmap thumbnail;
        /// <summary>
        /// Set only inside Thumbnail from the decoded image. The cached path uses it to recompute
        /// the fitted rectangle without decoding again.
        /// </summary>
        private Size imagesize;
        /// <summary>
        /// Both are copied from memBmp when it is created. pixelFormat decides in SaveOriginal
        /// whether the bytes are written as stored or re-encoded at 24 bits.
        /// </summary>
        private ImageFormat imageFormat;
        private PixelFormat pixelFormat;

        #region IDisposable Members

        /// <summary>
        /// Set after the first Dispose so a second call skips Cleanup.
        /// </summary>
        private bool disposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted; managed and GDI+ resources are released the same
        /// way through Cleanup.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                Cleanup();
            }
            disposed = true;
        }

        /// <summary>
        /// Takes the mutex so it waits for any draw or size read in progress before freeing the
        /// image. The mutex is reentrant, so ConstructImage can call this from inside Valid while a
        /// caller already holds it. imagesize is left unchanged.
        /// </summary>
        private void Cleanup()
        {
            this.bufferaccess.WaitOne();
            // The bitmap is disposed before its stream is closed, because a Bitmap decoded from a
            // stream keeps reading that stream for its whole life.
            if (memBmp != null) memBmp.Dispose();
            memBmp = null;
            imageFormat = null;
            pixelFormat = PixelFormat.Undefined;

            if (memBuffer != null) memBuffer.Close();
            memBuffer = null;

            if (thumbnail != null) thumbnail.Dispose();
            thumbnail = null;
            this.bufferaccess.ReleaseMutex();
        }
        #endregion

        #region Public Constructors Destructor

        /// <summary>
        /// Leaves the instance empty; Valid stays false until a loader succeeds.
        /// </summary>
        public ImageSource()
        {
        }

        /// <summary>
        /// Copies the other instance's bytes through FromObject, so the two share no stream or
        /// bitmap afterwards.
        /// </summary>
        public ImageSource(ImageSource obj)
        {
            this.FromObject(obj);
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Reading this property can change state. The first read after a byte load decodes
        /// memBuffer through ConstructImage, and if decoding throws, everything is cleared and
        /// ImageChanged is raised. A decoded TIFF leaves memBmp set yet returns false here, because
        /// only BMP, PNG, JPEG and GIF pass. It takes no lock itself; the callers that need one
        /// hold bufferaccess.
        /// </summary>
        public bool Valid
        {
            get
            {
                if (memBuffer == null || memBuffer.Length <= 0)
                {
                    return false;
                }
                if (memBmp == null)
                {
                    ConstructImage();
                    if (memBmp == null)
                    {
                        return false;
                    }
                }

                // imageFormat comes from the decoded bitmap, not from the file name or loader.
                if (IsFormatSupported(this.imageFormat))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Compares GUIDs because RawFormat returns a new ImageFormat object rather than the static
        /// instances. Since Valid already requires a supported format, the only results that can
        /// come back are BMP, PNG, GIF, JPEG or Undefined.
        /// </summary>
        public enumImageFormat Format
        {
            get
            {
                if (Valid == true)
                {
                    ImageFormat imgFormat = imageFormat;
                    if (imgFormat.Guid == ImageFormat.Bmp.Guid) return enumImageFormat.BMP;
                    else if (imgFormat.Guid == ImageFormat.Png.Guid) return enumImageFormat.PNG;
                    else if (imgFormat.Guid == ImageFormat.Gif.Guid) return enumImageFormat.GIF;
                    else if (imgFormat.Guid == ImageFormat.Jpeg.Guid) return enumImageFormat.JPEG;
                    else if (imgFormat.Guid == ImageFormat.MemoryBmp.Guid) return enumImageFormat.MemoryBMP;
                    else if (imgFormat.Guid == ImageFormat.Icon.Guid) return enumImageFormat.ICON;
                    else if (imgFormat.Guid == ImageFormat.Tiff.Guid) return enumImageFormat.TIFF;
                    else if (imgFormat.Guid == ImageFormat.Wmf.Guid) return enumImageFormat.WMF;
                    else if (imgFormat.Guid == ImageFormat.Emf.Guid) return enumImageFormat.EMF;
                    else if (imgFormat.Guid == ImageFormat.Exif.Guid) return enumImageFormat.EXIF;
                }
                return enumImageFormat.Undefined;
            }
        }

        /// <summary>
        /// Gives the extension without a dot, such as "jpg" for JPEG, or an empty string when the
        /// image is not valid.
        /// </summary>
        public string FileExtension
        {
            get
            {
                return FormatFileExtension(Format);
            }
        }

        /// <summary>
        /// Returns an empty Size (0 by 0) when the image is not valid. The mutex keeps Cleanup from
        /// disposing memBmp between the check and the read.
        /// </summary>
        public Size Size
        {
            get
            {
                Size size = new Size();
                this.bufferaccess.WaitOne();
                if (Valid == true)
                {
                    size = this.memBmp.Size;
                }
                this.bufferaccess.ReleaseMutex();
                    return size;
            }
        }

        /// <summary>
        /// Returns 0 when the image is not valid, under the same mutex rule as Size.
        /// </summary>
        public int Height
        {
            get
            {
                int height = 0;
                this.bufferaccess.WaitOne();
                if (Valid == true)
                {
                    height = this.memBmp.Height;
                }
                this.bufferaccess.ReleaseMutex();
                return height;
            }
        }

        /// <summary>
        /// Returns 0 when the image is not valid, under the same mutex rule as Size.
        /// </summary>
        public int Width
        {
            get
            {
                int width = 0;
                this.bufferaccess.WaitOne();
                if (Valid == true)
                {
                    width = this.memBmp.Width;
                }
                this.bufferaccess.ReleaseMutex();
                return width;
            }
        }

        #endregion

        #region Public Static Member Functions
        /// <summary>
        /// Matches by GUID, so any ImageFormat object describing BMP, PNG, JPEG or GIF passes, not
        /// only the static instances.
        /// </summary>
        public static bool IsFormatSupported(ImageFormat format)
        {
            if (format.Guid == ImageFormat.Bmp.Guid || format.Guid == ImageFormat.Png.Guid || format.Guid == ImageFormat.Jpeg.Guid || format.Guid == ImageFormat.Gif.Guid)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects a bare extension without the dot and compares it ignoring case in the current
        /// culture. "jpeg" and "tif" return false; only "jpg" is accepted for JPEG.
        /// </summary>
        public static bool IsFormatSupported(string format)
        {
            if (format.Equals("bmp", StringComparison.CurrentCultureIgnoreCase) || format.Equals("png", StringComparison.CurrentCultureIgnoreCase) || format.Equals("jpg", StringComparison.CurrentCultureIgnoreCase) || format.Equals("gif", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inverse of FileExtension's lookup. ICON maps to "icn", and MemoryBMP, Undefined and any
        /// other value map to an empty string.
        /// </summary>
        public static string FormatFileExtension(enumImageFormat format)
        {
            switch(format)
            {
                case enumImageFormat.BMP: return "bmp";
                case enumImageFormat.PNG: return "png";
                case enumImageFormat.GIF: return "gif";
                case enumImageFormat.JPEG: return "jpg";
                case enumImageFormat.ICON: return "icn";
                case enumImageFormat.TIFF: return "tif";
                case enumImageFormat.WMF: return "wmf";
                case enumImageFormat.EMF: return "emf";
                case enumImageFormat.EXIF: return "exif";
                default: return "";
            }
        }

        /// <summary>
        /// Returns a rectangle relative to the target's top-left corner, so callers add the
        /// target's own offset. It never enlarges an image. For example, a 200x100 source in a
        /// 400x300 target stays at full size and is centred at (100,100,200,100).
        /// </summary>
        public static Rectangle BestFit(Size source, Size target)
        {
            Rectangle dest = new Rectangle(0, 0, source.Width, source.Height);

            if ((source.Width <= target.Width) && (source.Height <= target.Height))
            {
                // no scaling. Draw the image directly
                // center image in destination rectangle
                if (source.Width < target.Width)
                {
                    dest.X += ((target.Width - source.Width) / 2);
                }
                if (source.Height < target.Height)
                {
                    dest.Y += ((target.Height - source.Height) / 2);
                }

                return dest;
            }
            else
            {
                // scale the image to fit in the target rectangle
                // (one of width or height will fit exactly, another will be smaller)
                dest = new Rectangle(0, 0, target.Width, target.Height);

                // Scaled case, for example an 800x400 source in a 200x200 target: sourceRatio 2 is
                // above destRatio 1, so scale is 200/800 = 0.25, height becomes 100, and centring
                // gives (0,50,200,100).
                float sourceRatio = (float)source.Width / (float)source.Height;
                float destRatio = (float)target.Width / (float)target.Height;
                float scale = 1.0f;

                // A source wider in proportion than the target is bound by width and loses height.
                // When the two ratios are equal, neither branch runs and dest keeps the full
                // target size.
                if (sourceRatio > destRatio)
                {
                    scale = (float)target.Width / (float)source.Width;
                    // The cast truncates, so 333.9 becomes 333 and the scaled side can be a pixel
                    // short of the exact ratio.
                    dest.Height = (int)((float)source.Height * scale);
                }
                else if (sourceRatio < destRatio)
                {
                    scale = (float)target.Height / (float)source.Height;
                    dest.Width = (int)((float)source.Width * scale);
                }

                int width = dest.Width;
                int height = dest.Height;

                // center image in destination rectangle
                if (width < target.Width)
                {
                    dest.X += ((target.Width - width) / 2);
                }
                if (height < target.Height)
                {
                    dest.Y += ((target.Height - height) / 2);
                }
            }
            return dest;
        }
        #endregion

        #region Public operators
        /// <summary>
        /// Hands out the instance's own bitmap, not a copy. The caller must not dispose it, and it
        /// becomes unusable once the next load or Dispose runs Cleanup. Use the Bitmap method for
        /// an owned copy.
        /// </summary>
        public static implicit operator Bitmap(ImageSource obj)
        {
            if (obj == null)
            {
                return null;
            }
            if (obj.Valid == false)
            {
                return null;
            }
            return obj.memBmp;
        }
        #endregion

        #region Public static member functions
        /// <summary>
        /// Compares the encoded bytes, so the same picture saved in two encodings counts as
        /// different. Two distinct empty instances return false, and only the same reference counts
        /// as equal when no bytes are loaded.
        /// </summary>
        public static bool AreTheSame(ImageSource left, ImageSource right)
        {
            // check references first
            if (Object.ReferenceEquals(left, right))
            {
                return true;
            }
            if (left == null || right == null)
            {
                return false;
            }
            if (left.memBuffer == null || right.memBuffer == null)
            {
                return false;
            }
            if (left.memBuffer.Length != right.memBuffer.Length)
            {
                return false;
            }
            // GetBuffer can return arrays longer than the data, so the loop is bounded by Length,
            // not by the array length.
            byte[] leftBuffer = left.memBuffer.GetBuffer();
            byte[] rightBuffer = right.memBuffer.GetBuffer();
            for (int i = 0; i < left.memBuffer.Length; i++)
            {
                if (leftBuffer[i] != rightBuffer[i])
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Public Member Functions

        /// <summary>
        /// Load an image from a file into a private memory stream
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>true if successful</returns>
        public bool FromFile(string filePath)
        {
            // Clearing first means any failure leaves the instance empty rather than holding the
            // previous image.
            Cleanup();

            FileStream fileStream = null;
            BinaryReader reader = null;
            bool ret = false;

            try
            {
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                if (fileStream.Length <= 0)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                    if (ImageChanged != null)
                    {
                        ImageChanged(this, new EventArgs());
                    }
                    return false;
                }
                memBuffer = new MemoryStream((int)fileStream.Length);
                this.memBuffer.SetLength((int)fileStream.Length); //initialize it by setting its length (otherwise its length will stay as zero)
                this.memBuffer.Position = 0; // reset the current position of the stream back to its beginning since we are mucking around with the actual buffer
                reader = new System.IO.BinaryReader(fileStream);
                // Reads straight into the stream's internal array. A Read can return fewer bytes
                // than asked for, and the check below treats a short read as a failed load.
                int read = reader.Read(memBuffer.GetBuffer(), 0, (int)fileStream.Length);
                if (read != fileStream.Length || read != memBuffer.Length)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                    Cleanup();
                    if (ImageChanged != null)
                    {
                        ImageChanged(this, new EventArgs());
                    }
                    return false;
                }
                // Success here means only that the bytes were copied. A file that is not an image
                // still returns true, and Valid reports false later when decoding fails.
                ret = true;
            }
            catch
            {
                Cleanup();
            }
            finally
            {
                if (reader != null)
                {
                    // Closing the reader also closes the file stream beneath it.
                    reader.Close();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }

                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
            }
            return ret;
        }

        /// <summary>
        /// Load from a pre-existing ImageSource object 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool FromObject(ImageSource obj)
        {
            // The source's bytes are read after this instance is cleared, so the two must be
            // different objects.
            Cleanup();
            if (obj == null)
            {
                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
                return false;
            }
            // Reading obj.Valid may decode obj's bitmap as a side effect.
            if (obj.Valid == false)
            {
                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
                return false;
            }

            bool ret = false;
            try
            {
                memBuffer = new MemoryStream((int)obj.memBuffer.Length);
                // WriteTo copies the whole content regardless of the source stream's position.
                obj.memBuffer.WriteTo(memBuffer); //we should just be loading the file, but check we wrote it all and the sizes match
                memBuffer.Position = 0; // Valid decodes from the current position, which WriteTo left at the end
                if (memBuffer.Length <= 0)
                {
                    if (ImageChanged != null)
                    {
                        ImageChanged(this, new EventArgs());
                    }
                    return false;
                }
                ret = true;
            }
            catch
            {
                Cleanup();
            }
            finally
            {
                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
            }
            return ret;
        }

        /// <summary>
        /// Load an image from assembly resource
        /// </summary>
        /// <param name="baseName"></param>
        /// <param name="assembly"></param>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public bool FromResource(string baseName, Assembly assembly, string resourceName)
        {
            Cleanup();
            // An empty name or missing assembly fails without touching the resource manager.
            if(assembly == null || baseName.Length <= 0 || resourceName.Length <= 0)
            {
                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
                return false;
            }
            bool ret = false;
            try
            {
                // baseName is the root name of the resource set, and resourceName is the entry
                // inside it.
                ResourceManager resManager = new ResourceManager(baseName, assembly);
                Object obj = resManager.GetObject(resourceName);
                // A resource that exists but is not an Image returns false without an exception.
                if (obj is Image)
                {
                    Image image = (obj as Image);
                    if (image != null && IsFormatSupported(image.RawFormat))
                    {
                        // Clone keeps the resource's own image untouched. An image that is not a
                        // Bitmap, such as a metafile, yields null and the load fails.
                        Bitmap bmp = (image.Clone() as Bitmap);
                        if (bmp != null)
                        {
                            memBuffer = new MemoryStream();
                            // Re-encoded in the resource image's own format, so the stored bytes
                            // need not match the bytes embedded in the assembly.
                            bmp.Save(memBuffer, image.RawFormat);
                            memBuffer.Position = 0; // Valid decodes from the current position, which Save left at the end
                            bmp.Dispose();
                            bmp = null;
                            ret = true;
                        }
                    }
                }
            }
            catch
            {
                Cleanup();
            }
            finally
            {
                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
            }
            return ret;
        }

        /// <summary>
        /// Load from an embedded image stream (i.e. Zip Archive)
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public bool FromStream(Stream stream)
        {
            Cleanup();

            // Length must be readable, so the stream has to support seeking.
            if (stream == null || stream.Length <= 0)
            {
                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
                return false;
            }

            bool ret = false;
            BinaryReader reader = null;
            try
            {
                memBuffer = new MemoryStream((int)stream.Length);
                this.memBuffer.SetLength((int)stream.Length); //initialize it by setting its length (otherwise its length will stay as zero)
                this.memBuffer.Position = 0; // reset the current position of the stream back to its beginning since we are mucking around with the actual buffer
                reader = new BinaryReader(stream);
                // Reads from the stream's current position but expects Length bytes. A stream not
                // positioned at its start delivers fewer bytes, and the load fails.
                int read = reader.Read(memBuffer.GetBuffer(), 0, (int)stream.Length);
                if (read != stream.Length || read != memBuffer.Length)
                {
                    Cleanup();
                    if (ImageChanged != null)
                    {
                        ImageChanged(this, new EventArgs());
                    }
                    return false;
                }
                ret = true;
            }
            catch
            {
                Cleanup();
            }
            finally
            {
                if (reader != null)
                {
                    // Closing the reader closes the caller's stream too.
                    reader.Close();
                }

                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
            }
            return ret;
        }

        /// <summary>
        /// Loads an image directly from a Bitmap object
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool FromBitmap(Bitmap source)
        {
            Cleanup();

            if (source == null)
            {
                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
                return false;
            }
            // A bitmap created in memory reports MemoryBmp as RawFormat and is refused. Only
            // bitmaps decoded from BMP, PNG, JPEG or GIF data pass.
            if (IsFormatSupported(source.RawFormat) == false)
            {
                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
                return false;
            }

            bool ret = false;
            try
            {
                // Cloned so the caller keeps ownership of source and may dispose it.
                memBmp = (Bitmap)(source.Clone());
                imageFormat = memBmp.RawFormat;
                pixelFormat = memBmp.PixelFormat;
                if (memBmp != null)
                {
                    memBuffer = new MemoryStream();
                    // memBmp is already set, so Valid never decodes from memBuffer here, and the
                    // stream position that Save leaves at the end does no harm.
                    memBmp.Save(memBuffer, memBmp.RawFormat);
                    ret = true;
                }
            }
            catch
            {
                Cleanup();
            }
            finally
            {
                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
            }
            return ret;
        }

        /// <summary>
        /// Decodes from memBuffer's current position, which is why the loaders rewind the stream
        /// after writing to it. The resulting bitmap keeps the stream open for its life. On
        /// failure, everything is cleared, so Valid sees an empty buffer from then on.
        /// </summary>
        protected void ConstructImage()
        {
            try
            {
                memBmp = new Bitmap(memBuffer, true); // (true ==> use embedded color manage)
                imageFormat = memBmp.RawFormat;
                pixelFormat = memBmp.PixelFormat;
            }
            catch
            {
                Cleanup();
                if (ImageChanged != null)
                {
                    ImageChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Creates a missing parent folder first, then writes through SaveOriginal.
        /// </summary>
        public bool Save(string filePath)
        {
            if (Valid == false)
            {
                return false;
            }
            string directory = Path.GetDirectoryName(filePath);
            if (directory.Length > 0 && Directory.Exists(directory) == false)
            {
                Directory.CreateDirectory(directory);
            }

            return SaveOriginal(filePath);
        }

        /// <summary>
        /// Does not check Valid itself; both callers do that first, which guarantees memBmp and
        /// pixelFormat are set. Except for 16-bit images, the file receives exactly the loaded
        /// bytes with no re-encoding.
        /// </summary>
        protected bool SaveOriginal(string filePath)
        {
            // convert 16 bit pixel format to 24bit
            switch (pixelFormat)
            {
                case PixelFormat.Format16bppRgb555:
                case PixelFormat.Format16bppRgb565:
                case PixelFormat.Format16bppArgb1555:
                case PixelFormat.Format16bppGrayScale:
                    return SaveAs24bpp(filePath);
                default:
                    break;
            }

            FileStream fileStream = null;
            BinaryWriter writer = null;
            bool ret = true;

            try
            {
                fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                writer = new System.IO.BinaryWriter(fileStream);
                // Writes only Length bytes, not the whole internal array, which may be longer.
                writer.Write(memBuffer.GetBuffer(), 0, (int)memBuffer.Length);
            }
            catch
            {
                ret =  false;
            }
            finally
            {
                // Closing the writer closes the file stream as well, so the stream only needs
                // closing when the writer was never created.
                if (writer != null)
                {
                    writer.Close();
                }
                else if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            return ret;
        }

        protected bool SaveAs24bpp(string filePath)
        {
            // Cloning with a new pixel format converts the pixels to 24-bit RGB.
            Bitmap bmp = memBmp.Clone(new Rectangle(0, 0, memBmp.Width, memBmp.Height), PixelFormat.Format24bppRgb);
            if (bmp == null)
            {
                return false;
            }

            bool ret = true;
            try
            {
                Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
                System.Drawing.Imaging.BitmapData data = bmp.LockBits(rect,
                    System.Drawing.Imaging.ImageLockMode.ReadWrite, bmp.PixelFormat);
                data.PixelFormat = PixelFormat.Format24bppRgb;
                bmp.UnlockBits(data);
                // Saved in the format the image was decoded from, not converted to another format.
                bmp.Save(filePath, imageFormat);
            }
            catch
            {
                ret = false;
            }
            finally
            {
                bmp.Dispose();
                bmp = null;
            }

            return ret;
        }
        /// <summary>
        /// When the target matches the current format, the stored bytes are written through
        /// SaveOriginal. Otherwise memBmp is re-encoded by the GDI+ encoder; for example, a loaded
        /// JPEG with PNG requested is written as PNG. Unlike Save, it creates no missing folder.
        /// </summary>
        public bool ConvertAndSave(string filePath, enumImageFormat format)
        {
            if (Valid == false)
            {
                return false;
            }
            if (this.Format == format)
            {
                //no conversion is necessary, so do a normal save
                return SaveOriginal(filePath);
            }

            bool ret = true;
            try
            {
                switch (format) 
                {
                    case enumImageFormat.BMP: memBmp.Save(filePath, ImageFormat.Bmp); break;
                    case enumImageFormat.EMF: memBmp.Save(filePath, ImageFormat.Emf); break;
                    case enumImageFormat.EXIF: memBmp.Save(filePath, ImageFormat.Exif); break;
                    case enumImageFormat.GIF: memBmp.Save(filePath, ImageFormat.Gif); break;
                    case enumImageFormat.ICON: memBmp.Save(filePath, ImageFormat.Icon); break;
                    case enumImageFormat.JPEG: memBmp.Save(filePath, ImageFormat.Jpeg); break;
                    case enumImageFormat.PNG: memBmp.Save(filePath, ImageFormat.Png); break;
                    case enumImageFormat.TIFF: memBmp.Save(filePath, ImageFormat.Tiff); break;
                    case enumImageFormat.WMF: memBmp.Save(filePath, ImageFormat.Wmf); break;
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// The scale applies to the position as well as the size, so pt is in unscaled coordinates.
        /// For example, pt (10,20), a 100x50 image and scale 2 give (20,40,200,100). Reading Size
        /// re-enters the mutex this method already holds.
        /// </summary>
        public void Draw(Graphics graphics, Point pt, float scale)
        {
            this.bufferaccess.WaitOne();
            if (Valid == true)
            {
                Rectangle rect = new Rectangle(pt, this.Size);
                rect = Scale(rect, scale);
                lock (drawlock)
                {
                    graphics.DrawImage(this.memBmp, rect);
                }
            }
            this.bufferaccess.ReleaseMutex();
        }

        /// <summary>
        /// The whole rectangle, offset included, is multiplied by scale before drawing.
        /// </summary>
        public void Draw(Graphics graphics, Rectangle rect, float scale)
        {
            this.bufferaccess.WaitOne();
                if (Valid == true)
                {
                    rect = Scale(rect, scale);
                    lock (drawlock)
                    {
                        graphics.DrawImage(this.memBmp, rect);
                    }
                }
            this.bufferaccess.ReleaseMutex();
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer with ties to even, so 1.25 scaled by 2
        /// gives 2.5 and becomes 2, while 3.5 becomes 4.
        /// </summary>
        private Rectangle Scale(Rectangle rect, float scale)
        {
            return new Rectangle()
            {
                X = Convert.ToInt32(rect.X * scale),
                Y = Convert.ToInt32(rect.Y * scale),
                Height = Convert.ToInt32(rect.Height * scale),
                Width = Convert.ToInt32(rect.Width * scale)
            };
        }

        /// <summary>
        /// Takes no scale factor. BestFit works relative to the rectangle, and its X and Y are then
        /// shifted by the rectangle's own offset.
        /// </summary>
        public void DrawBestFit(Graphics graphics, Rectangle rect)
        {
            this.bufferaccess.WaitOne();
            if (Valid == true)
            {
                Rectangle dest = BestFit(Size, rect.Size);
                dest.X += rect.X;
                dest.Y += rect.Y;
                lock (drawlock)
                {
                    graphics.DrawImage(this.memBmp, dest);
                }
            }
            this.bufferaccess.ReleaseMutex();
        }

        /// <summary>
        /// Thumbnail with bestfit true narrows rect to the fitted area, and the cached thumbnail is
        /// drawn into that area.
        /// </summary>
        public void DrawThumbnail(Graphics graphics, Rectangle rect)
        {
            this.bufferaccess.WaitOne();
            if (Thumbnail(ref rect, true) != null)
            {
                lock (drawlock)
                {
                    graphics.DrawImage(this.thumbnail, rect);
                }
            }
            this.bufferaccess.ReleaseMutex();
        }

        /// <summary>
        /// Only destRect is scaled; srcRect stays in the image's own pixels.
        /// </summary>
        public void Draw(Graphics graphics, Rectangle destRect, Rectangle srcRect, float scale)
        {
            this.bufferaccess.WaitOne();
                if (Valid == true)
                {
                    destRect = Scale(destRect, scale);
                    lock (drawlock)
                    {
                        graphics.DrawImage(this.memBmp, destRect, srcRect, GraphicsUnit.Pixel);
                    }
                }
            this.bufferaccess.ReleaseMutex();
        }

        public bool IsSameAs(ImageSource other)
        {
            return ImageSource.AreTheSame(this, other);
        }

        /// <summary>
        /// Returns a clone the caller owns and must dispose, or null when the image is not valid.
        /// </summary>
        public void Bitmap(out Bitmap bmp)
        {
            if (Valid == false)
            {
                bmp = null;
                return;
            }
            bmp = (Bitmap)(this.memBmp.Clone());
        }

        /// <summary>
        /// GetThumbnailImage requires an abort delegate; returning false lets it run to completion.
        /// </summary>
        public bool ThumbnailCallback()
        {
            return false;
        }

        // this returns a bitmap thumbnail that is being create on request
        // to avoid having to cache thumbnails for every image everywhere
        public Bitmap Thumbnail(ref Rectangle rect, bool bestfit)
        {

            Rectangle dest = new Rectangle();

            Image tmp = null;
            bool is_tmp = false;

            if (thumbnail != null)
            {
                // If the caller wants a Full sized thumbnail, simply return their request
                //
                if (rect.IsEmpty)
                {
                    // full thumbnail requested
                    return thumbnail;
                }

                // calculate the rectangle for the thumbnail
                //
                if (!rect.IsEmpty)
                {
                    dest = BestFit(imagesize, rect.Size);
                }

                // this causes thumbnail to share thumbnail rectangle with the caller
                //
                if (bestfit)
                {
                    rect.X += dest.X;
                    rect.Y += dest.Y;
                    rect.Size = dest.Size;
                }

                // A different size frees the cache and falls through to build a new thumbnail.
                if (dest.Width == thumbnail.Width && dest.Height == thumbnail.Height)
                {
                    return thumbnail;
                }


                thumbnail.Dispose();
                thumbnail = null;
            }

            // Without a decoded bitmap, a temporary image is decoded from memBuffer's current
            // position without validation and disposed at the end, leaving memBmp untouched.
            if (memBmp == null)
            {
                if (memBuffer == null || memBuffer.Length <= 0)
                {
                    return null;
                }
                try
                {
                    tmp = Image.FromStream(memBuffer, false, false);
                }
                catch (Exception error)
                {
                    // Returns the thumbnail field, which is null by now. Any other exception
                    // leaves tmp null, and null is returned below.
                    if (error is ArgumentException)
                    {
                        // Most likely the image is in a format that is not Windows compatible, so just keep the current thumbnail
                        return thumbnail;
                    }
                }

                if (tmp == null)
                {
                    return null;
                }

                imagesize = tmp.Size;

                // imagesize has already been updated even when the format is then refused.
                if (IsFormatSupported(tmp.RawFormat) == false)
                {
                    tmp.Dispose();
                    return null;
                }
                is_tmp = true;
            }
            else
            {
                // Uses the instance's own bitmap; is_tmp stays false so it is not disposed below.
                tmp = memBmp;
                imagesize = memBmp.Size;
            }

            if (!rect.IsEmpty)
            {
                dest = BestFit(imagesize, rect.Size);
            }

            // this causes thumbnail to share thumbnail rectangle with the caller
            //
            if (bestfit)
            {
                rect.X += dest.X;
                rect.Y += dest.Y;
                rect.Size = dest.Size;
            }

            Image.GetThumbnailImageAbort callback;
            callback = new Image.GetThumbnailImageAbort(this.ThumbnailCallback);

            Image img = tmp.GetThumbnailImage(dest.Width, dest.Height, callback, new System.IntPtr(0));

            if (img != null)
            {
                // Copied into a new Bitmap so the cache does not depend on the temporary image or
                // its stream.
                thumbnail = new Bitmap(img); // Bitmap class constructor does NOT hold a reference to stream like Image class constructor does
                img.Dispose();
            }

            if (is_tmp)
            {
                tmp.Dispose();
                tmp = null;
            }
            return thumbnail;

        }

        /// <summary>
        /// Hands out the stream's own array, not a copy, cut to the data's length so it holds the
        /// image bytes alone. It returns true even when the image is not valid, with imageData null.
        /// </summary>
        public bool GetImageData(out byte[] imageData)
        {
            bufferaccess.WaitOne();
            imageData = null;

            if (Valid == true)
            {
                memBuffer.Capacity = (int)memBuffer.Length; // a stream grown by Save holds spare bytes after the data
                imageData = memBuffer.GetBuffer();
            }
            bufferaccess.ReleaseMutex();

            return true;
        }

        /// <summary>
        /// With convertToPng false, this returns the stored bytes as the other overload does.
        /// Otherwise it re-encodes memBmp as PNG into a new array on each call. It returns false
        /// only when encoding fails, and true with null data when the image is not valid.
        /// </summary>
        public bool GetImageData(out byte[] imageData, bool convertToPng)
        {
            if (convertToPng == false)
            {
                return this.GetImageData(out imageData);
            }

            bufferaccess.WaitOne();
            imageData = null;

            if (Valid == true)
            {
                System.IO.MemoryStream stream = new MemoryStream();
                try
                {
                    memBmp.SetResolution(memBmp.HorizontalResolution, memBmp.VerticalResolution);
                    memBmp.Save(stream, ImageFormat.Png);
                }
                catch
                {
                    stream.Close();
                    stream.Dispose();
                    // The mutex is released before the early return so other threads are not
                    // blocked.
                    bufferaccess.ReleaseMutex();
                    return false; // This can fail if memBmp is invalid for png or some odd case like that
                }
                imageData = new byte[stream.Length];
                // ToArray returns a new array exactly Length long, separate from the stream, so
                // the stream can be closed afterwards.
                imageData = stream.ToArray();
                stream.Close();
                stream.Dispose();
            }
            bufferaccess.ReleaseMutex();

            return true;
        }

        #endregion
    }
}
