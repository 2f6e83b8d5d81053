using System;
using System.IO;
using System.Text;

using System.Drawing;
using System.Drawing.Imaging;

namespace RyijyApp
{
	class RyijyPng
	{
      // Ryijy chunk identifier
      private byte[] rsDp = new byte[] { (byte)'r', (byte)'s', (byte)'D', (byte)'p' };
      private const int MAXCHUNKSIZE = 100000;

      // image contained in this file, 32-bit image data
      private Bitmap image;
      public Bitmap Image 
      {
         get { return image; }
         set { this.image = value; }
      }
      private CustomPalette palette;
      public CustomPalette Palette
      {
         get { return palette; }
         set { this.palette = value; }
      }
      
      // returns the chunk type identifier used for the palette chunk
      public byte[] RyijyChunk
      {
         get {
            return rsDp;
         }
      }

      public void Save(String filename)
      {
         // Without an image nothing is written, and any existing file is left as it is.
         if(image == null)
            return;
         // end 0x49 0x45 0x4E 0x44 0xAE 0x42 0x60 0x82
         using(FileStream sm = new FileStream(filename, FileMode.Create))
         {
            // saving of the image
			   image.Save(sm, System.Drawing.Imaging.ImageFormat.Png);

            // we are trying to add palette chunk at the end of png, 
            // it must be inserted beofre the end chunk
            if(palette == null)
               return;

            // saving colors and header etc.
            StringWriter writer = new StringWriter();
            // Format version line; Load refuses any chunk whose first line is not "1".
            writer.WriteLine("1");
            writer.WriteLine(palette.PaletteName);
            palette.Save(writer);
            // encode palette string with UTF8
            byte[] data = Encoding.UTF8.GetBytes(writer.ToString());
            //add crc and length to data
            byte[] chunk = new byte[12 + data.Length];
            // Big-endian length of the data field only, excluding type and CRC. For example, 300
            // bytes of text gives 00 00 01 2C.
            chunk[0] = Convert.ToByte((0xFF) & (data.Length >> 24));
            chunk[1] = Convert.ToByte((0xFF) & (data.Length >> 16));
            chunk[2] = Convert.ToByte((0xFF) & (data.Length >> 8));
            chunk[3] = Convert.ToByte((0xFF) & (data.Length));
            // cocate header
            rsDp.CopyTo(chunk, 4);
            data.CopyTo(chunk, 8);
            // insert CRC
            Crc32 crc = new Crc32();
            // The PNG chunk CRC covers the type and data but not the length, so it starts at
            // offset 4.
            crc.InsertCrcToEnd(chunk, 4);
            // save length, header and CRC
            // The last 12 bytes written by image.Save are the IEND chunk (zero length, type, CRC).
            // Stepping back overwrites it, so the palette chunk lands before the end marker and
            // IEND is written again after it.
            sm.Position -= 12;
            sm.Write(chunk,0, chunk.Length);
            // end chunk again
            byte[] end = new byte[]{0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82};
            // IEND has no data, so its CRC is the fixed value over the type bytes alone.
            sm.Write(end, 0, end.Length);
         }
      }

      /// <summary>
      /// Returns false rather than reading past the buffer when fewer than four bytes follow
      /// offset.
      /// </summary>
      public bool IsMyChunk(byte[] buf, int offset)
      {
         if(buf.Length < offset + rsDp.Length)
            return false;
         for(int x=0; x < rsDp.Length; x++)
         {
            if(rsDp[x] != buf[offset+x])
               return false;
         }
         return true;
      }
      
      public void Load(string filename)
      {
         using(FileStream sm = new FileStream(filename, FileMode.Open, FileAccess.Read))
         {
            // Load the whole image into a copy that does not need the stream after it closes
            using(Bitmap loaded = new Bitmap(sm))
               image = new Bitmap(loaded);
            
            bool found = false;
            long position = 0;
            int length = 0;
            // We walk the png chunks from the start to find the palette chunk
            byte[] header = new byte[8];
            sm.Seek(position, SeekOrigin.Begin);
            // Eight bytes of PNG signature; only the leading 0x89 byte is tested.
            if(sm.Read(header, 0, 8) != 8 || header[0] != 0x89)
            {
               palette = null;
               return;
            }
            position = 8;
            while(!found)
            {
               sm.Seek(position, SeekOrigin.Begin);
               // Reaching the end of the stream without finding the chunk means the file has no
               // palette.
               if(sm.Read(header, 0, 8) != 8)
               {
                  palette = null;
                  return;
               }
               // Chunk length is stored big-endian.
               length = header[0] << 24;
               length += header[1] << 16;
               length += header[2] << 8;
               length += header[3];
               
               if(IsMyChunk(header, 4))
               {
                  found = true;
               } else if(length >= 0) {
                  // Each chunk spans length + 12 bytes (length, type, CRC). A 13-byte IHDR at
                  // position 8 moves the walk to 33.
                  position += length + 12;
               } else {
                  throw new Exception("Invalid Ryijy Stitch Designer file");   
               }
            }

            // Lengths of zero or at least MAXCHUNKSIZE leave the palette unchanged.
            if(found && length > 0 && length < MAXCHUNKSIZE)
            {
               // Load the rest of ryijystitchdesigner plugin chunk
               byte[] data = new byte[length];
               // The stream already sits just past the type field, at the start of the data.
               sm.Read(data, 0, length);
               StringReader reader = new StringReader(Encoding.UTF8.GetString(data));
               palette = new CustomPalette();
               string version = reader.ReadLine();
               if(version != "1")
                  throw new Exception("Invalid Ryijy Stitch Designer file");
               palette.PaletteName = reader.ReadLine();
               palette.Load(reader);
            }
         }
      }
      
	}
}
