// Stand-in for package Be.IO: a BinaryWriter that writes numbers big-endian.
using System.IO;

namespace Be.IO
{
    public class BeBinaryWriter : BinaryWriter
    {
        public BeBinaryWriter(Stream output)
            : base(output)
        {
        }

        public override void Write(short value)
        {
            Write((byte)(value >> 8));
            Write((byte)value);
        }
    }
}
