using System;
using System.IO;

namespace FirstFloor.XamlSpy.Win32 {
    /// <summary>
    /// What a program file's headers tell: whether it is a .NET program (its PE header names a CLR
    /// header).
    /// </summary>
    public class ExecutableInfo {
        private readonly bool isDotNet;

        private ExecutableInfo(bool isDotNet) {
            this.isDotNet = isDotNet;
        }

        /// <summary>
        /// Null where the file is no program (no "MZ" and "PE" signatures).
        /// </summary>
        public static ExecutableInfo GetVersionInfo(string filePath) {
            using (var reader = new BinaryReader(File.OpenRead(filePath))) {
                var stream = reader.BaseStream;
                if (stream.Length < 64 || reader.ReadUInt16() != 0x5A4D)
                    return null;
                stream.Position = 0x3C;
                stream.Position = reader.ReadInt32();
                if (reader.ReadUInt32() != 0x00004550)
                    return null;
                stream.Position += 20;
                // the optional header: PE32 (0x10b) or PE32+ (0x20b); the CLR header's directory is
                // the 15th, after 96 or 112 bytes of fields
                ushort magic = reader.ReadUInt16();
                stream.Position += (magic == 0x20b ? 112 : 96) - 2 + 14 * 8;
                return new ExecutableInfo(reader.ReadUInt32() != 0);
            }
        }

        public bool IsDotNetApplication() {
            return this.isDotNet;
        }
    }
}
