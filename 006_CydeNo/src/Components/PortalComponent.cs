/*
 * Holds a portal's destination as entity component data: a map asset name, a column and row, and a
 * facing direction. The four-argument constructor sets all of them, and Clone passes the current
 * values back through it, so a copy points at the same place.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Yggdrasil.Components;

namespace CydeNo.Components
{
    /// <summary>
    /// A component that sends players and npcs to a map.
    /// </summary>
    public sealed class PortalComponent : ComponentBase
    {
        public string MapAssetName{get;set;}
        public int Column{get;set;}
        public int Row{get;set;}
        public SolnoLix.Core.Math.Direction Facing{get;set;}

        public PortalComponent()
        {
        }

        public PortalComponent(string mapAssetName, int column, int row,SolnoLix.Core.Math.Direction facing)
        {
            this.MapAssetName = mapAssetName;
            this.Column = column;
            this.Row = row;
            this.Facing = facing;
        }

        public override void Serialize(System.IO.BinaryWriter writer)
        {

        }

        public override void Deserialize(System.IO.BinaryReader reader,
            Yggdrasil.Core.GameEngineBase gameEngine)
        {

        }

        public override ComponentBase Clone()
        {
            return new PortalComponent(MapAssetName, Column, Row, Facing);
        }
    }
}
