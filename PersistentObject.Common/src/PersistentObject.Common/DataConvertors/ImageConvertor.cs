/*
 * Stores System.Drawing images as PNG bytes in a Binary column and rebuilds them on load. Null,
 * DBNull, wrong-typed or undecodable input yields null instead of an exception.
 */
using System;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;

using System.IO;

namespace PersistentObject.Common.DataConvertors
{
    public class ImageConvertor : DataConvertor
    {
        public ImageConvertor()
        {
        }

        public override DbType GetDbType()
        {
            return DbType.Binary;
        }

        public override object PersistFrom(object ClrObject)
        {
            if (ClrObject == null)
            {
                return null;
            }
            else if (ClrObject is Image)
            {
                // Whatever format the image came from, it is re-encoded as PNG, so the stored
                // bytes may differ from the source file.
                MemoryStream ms = new MemoryStream();
                (ClrObject as Image).Save(ms, ImageFormat.Png);
                byte[] image = ms.ToArray();
                return image;
            }
            else
            {
                return null;
            }
        }

        public override object RetrieveFrom(object PersistentObject)
        {
            if ( PersistentObject == null)
            {
                return null;
            }
            else if (PersistentObject == DBNull.Value )
            {
                // Database reads give DBNull.Value for NULL columns, and this maps it back to a
                // null property.
                return null;
            }
            else if (PersistentObject is byte[])
            {
                try
                {
                    // The stream is left open because Image.FromStream needs it for the lifetime
                    // of the returned image.
                    MemoryStream ms = new MemoryStream(PersistentObject as byte[]);
                    Image image = Image.FromStream(ms);
                    return image;
                }
                catch 
                {
                    // Bytes that cannot be decoded as an image are swallowed and load as null.
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
