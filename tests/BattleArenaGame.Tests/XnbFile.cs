using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace BattleArenaGame.Tests
{
    /// <summary>
    /// What the tests that write their own .xnb files share: the container around an asset's bytes, and the graphics
    /// service that a ContentManager asks for before it reads any asset (assets with no texture need no device).
    /// </summary>
    internal static class XnbFile
    {
        /// <summary>Wraps the body (type readers, shared resources, object) in the XNB header: 'XNB', platform 'd', version 5.</summary>
        public static byte[] Wrap(MemoryStream body)
        {
            MemoryStream file = new MemoryStream();
            BinaryWriter header = new BinaryWriter(file);
            // Magic, platform and version, then a flags byte of 0, which marks the content as
            // uncompressed.
            header.Write(new[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', (byte)5, (byte)0 });
            // The size covers the whole file, including the 10-byte header (3 magic + 1 platform +
            // 1 version + 1 flags + 4 size). A 20-byte body gives 30.
            header.Write((int)(10 + body.Length));
            // ToArray copies the whole stream whatever its position, but callers must flush their
            // writer first.
            header.Write(body.ToArray());
            return file.ToArray();
        }
    }

    /// <summary>
    /// GraphicsDevice is always null. The device events drop their handlers and are never raised.
    /// </summary>
    internal sealed class NoGraphicsDeviceService : IGraphicsDeviceService
    {
        public GraphicsDevice GraphicsDevice { get { return null; } }
        public event EventHandler<EventArgs> DeviceCreated { add { } remove { } }
        public event EventHandler<EventArgs> DeviceDisposing { add { } remove { } }
        public event EventHandler<EventArgs> DeviceReset { add { } remove { } }
        public event EventHandler<EventArgs> DeviceResetting { add { } remove { } }
    }
}
