/*
 * A plain data holder for a typed 3D position with attached string key/value properties.
 */
namespace CydeNo.Core
{
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;

    public sealed class Marker
    {
        public string Type { get; set; }

        public Vector3 Position { get; set; }

        public KeyValuePair<string, string>[] Properties { get; set; }
    }
}
