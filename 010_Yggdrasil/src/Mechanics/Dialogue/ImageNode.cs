/*
 * Holds what a dialogue node needs to draw one image: the speaker passed to the base node, a
 * texture, an optional region within it, and the destination rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Yggdrasil.Mechanics.Dialogue
{
    /// <summary>
    /// Defines a dialogue node that shows an image.
    /// </summary>
    public sealed class ImageNode : SimpleDialogueNodeBase
    {
        public Texture2D Texture { get; set; }

        public Rectangle? TextureRegion { get; set; }
        public Rectangle Destination { get; set; }

        public ImageNode(string speaker, Texture2D texture, Rectangle? textureRegion, Rectangle destinationRectangle, IDialogueNode nextNode)
            : base(speaker, nextNode)
        {
            Speaker = speaker;
            Texture = texture;
            TextureRegion = textureRegion;
            Destination = destinationRectangle;
        }
    }
}
