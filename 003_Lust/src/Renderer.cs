using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Lust
{
	/// <summary>
	/// Represents a 2D rendering canvas.
	/// </summary>
	public sealed class Renderer
	{
		/// <summary>
		/// Records which kind of batch is open. Lines and triangles share the vertex buffer, while
		/// sprites go through the SpriteBatch.
		/// </summary>
		private enum BatchMode : int
		{
			None = 0,
			Line,
			Triangle,
			Sprite,
		}
		/// <summary>
		/// Vertex buffer capacity. AddVertex flushes before the buffer fills.
		/// </summary>
		private const int MaximumVertexCount = 500;

		/// <summary>
		/// Gets the graphics device associated with this instance.
		/// </summary>
		public GraphicsDevice GraphicsDevice { get; private set; }

		private SpriteBatch spriteBatch = null;
		private BasicEffect effect = null;
		private VertexDeclaration vertexDeclaration = null;
		/// <summary>
		/// Gets or sets the shader used by this instance.
		/// </summary>
		public Effect Effect { get; set; }

		private VertexPositionColor[] vertices = null;
		private int bufferIndex = 0;
		private int verticesPerPrimitive = 0;

		private BatchMode batchMode = BatchMode.None;
		/// <summary>
		/// True while a line, triangle or sprite batch is open. Begin does not set it; the first
		/// draw call does.
		/// </summary>
		private Boolean hasBegun = false;

		private Single cameraX = 0.0f;
		private Single cameraY = 0.0f;

		/// <summary>
		/// Constructs a new Renderer instance.
		/// </summary>
		public Renderer() { }

		/// <summary>
		/// Sets up the state for a primitive, like a line or triangle, prior to adding it's vertices.
		/// </summary>
		private void PreparePrimitive(BatchMode batchMode)
		{
			// Drawing more of the same kind reuses the open batch. Switching kinds first flushes
			// the pending vertices, or ends the SpriteBatch if sprites were open.
			if (hasBegun && this.batchMode == batchMode)
				return;

			if (hasBegun)
				Flush();

			this.batchMode = batchMode;

			//Update the projection and world transform...
			effect.Projection = Matrix.CreateOrthographicOffCenter(
				0,
				GraphicsDevice.Viewport.Width,
				GraphicsDevice.Viewport.Height,
				0,
				0,
				1
				);
			// The camera is truncated to whole pixels, the same way as for sprites, so primitives
			// and sprites line up.
			effect.World = Matrix.CreateTranslation(-(Int32)cameraX, -(Int32)cameraY, 0);

			//Start rendering...
			GraphicsDevice.BlendState = new BlendState()
			{
				AlphaSourceBlend = Blend.SourceAlpha,
				AlphaDestinationBlend = Blend.InverseSourceAlpha,
				ColorSourceBlend = Blend.SourceAlpha,
				ColorDestinationBlend = Blend.InverseSourceAlpha
			};
			hasBegun = true;
			// Lines take 2 vertices per primitive and triangles take 3.
			verticesPerPrimitive = (batchMode == BatchMode.Line ? 2 : 3);
			// Must come after the matrices are set, or the pass would use the old ones.
			effect.CurrentTechnique.Passes[0].Apply();
		}

		/// <summary>
		/// Sets up the state for a sprite prior to adding it to the SpriteBatch.
		/// </summary>
		private void PrepareSprite()
		{
			if (hasBegun && batchMode == BatchMode.Sprite)
				return;

			// End draws the pending primitives before the SpriteBatch begins.
			if (hasBegun)
				End();

			batchMode = BatchMode.Sprite;
			hasBegun = true;

			// Immediate mode draws each sprite at once, which keeps sprites and primitives in call
			// order. A null Effect gives SpriteBatch's default shader.
			spriteBatch.Begin(
				SpriteSortMode.Immediate,
				null,
				null,
				null,
				null,
				Effect,
				Matrix.CreateTranslation(-(Int32)cameraX, -(Int32)cameraY, 0)
				);
		}

		/// <summary>
		/// Adds a vertex to the buffer.
		/// </summary>
		/// <param name="x">Vertex x coordinate.</param>
		/// <param name="y">Vertex y coordinate.</param>
		/// <param name="z">Vertex z coordinate.</param>
		/// <param name="color">Vertex color.</param>
		private void AddVertex(Single x, Single y, Single z, Color color)
		{
			if (!hasBegun)
				throw new InvalidOperationException("Begin has not been called.");

			//Check our buffer size...
			if (bufferIndex + verticesPerPrimitive >= vertices.Length || bufferIndex % verticesPerPrimitive == 0)
				Flush();

			//Add the vertex...
			vertices[bufferIndex].Position = new Vector3(x, y, z);
			vertices[bufferIndex].Color = color;
			bufferIndex++;
		}

		/// <summary>
		/// Adds a line to the buffer.
		/// </summary>
		/// <param name="startX">Line start x coordinate.</param>
		/// <param name="startY">Line start y coordinate.</param>
		/// <param name="startZ">Line start z coordinate.</param>
		/// <param name="endX">Line end x coordinate.</param>
		/// <param name="endY">Line end y coordinate.</param>
		/// <param name="endZ">Line end z coordinate.</param>
		/// <param name="startColor">Line start color.</param>
		/// <param name="endColor">Line end color.</param>
		private void AddLine(Single startX, Single startY, Single startZ, Single endX, Single endY, Single endZ, Color startColor, Color? endColor = null)
		{
			PreparePrimitive(BatchMode.Line);
			AddVertex(startX, startY, startZ, startColor);
			// A missing end colour falls back to the start colour.
			AddVertex(endX, endY, endZ, endColor ?? startColor);
		}

		/// <summary>
		/// Adds a triangle to the buffer.
		/// </summary>
		/// <param name="firstPointX">First point x coordinate.</param>
		/// <param name="firstPointY">First point y coordinate.</param>
		/// <param name="firstPointZ">First point z coordinate.</param>
		/// <param name="secondPointX">Second point x coordinate.</param>
		/// <param name="secondPointY">Second point y coordinate.</param>
		/// <param name="secondPointZ">Second point z coordinate.</param>
		/// <param name="thirdPointX">Third point x coordinate.</param>
		/// <param name="thirdPointY">Third point y coordinate.</param>
		/// <param name="thirdPointZ">Third point z coordinate.</param>
		/// <param name="firstPointColor">First point color.</param>
		/// <param name="secondPointColor">Second point color.</param>
		/// <param name="thirdPointColor">Third point color.</param>
		private void AddTriangle(Single firstPointX, Single firstPointY, Single firstPointZ, Single secondPointX, Single secondPointY, Single secondPointZ, Single thirdPointX, Single thirdPointY, Single thirdPointZ, Color firstPointColor, Color secondPointColor, Color thirdPointColor)
		{
			PreparePrimitive(BatchMode.Triangle);
			AddVertex(firstPointX, firstPointY, firstPointZ, firstPointColor);
			AddVertex(secondPointX, secondPointY, secondPointZ, secondPointColor);
			AddVertex(thirdPointX, thirdPointY, thirdPointZ, thirdPointColor);
		}

		/// <summary>
		/// Adds a triangle to the buffer.
		/// </summary>
		/// <param name="firstPoint">First point coordinate.</param>
		/// <param name="secondPoint">Second point coordinate.</param>
		/// <param name="thirdPoint">Third point coordinate.</param>
		/// <param name="firstPointColor">First point color.</param>
		/// <param name="secondPointColor">Second point color.</param>
		/// <param name="thirdPointColor">Third point color.</param>
		private void AddTriangle(Vector3 firstPoint, Vector3 secondPoint, Vector3 thirdPoint, Color firstPointColor, Color secondPointColor, Color thirdPointColor)
		{
			PreparePrimitive(BatchMode.Triangle);
			AddVertex(firstPoint.X, firstPoint.Y, firstPoint.Z, firstPointColor);
			AddVertex(secondPoint.X, secondPoint.Y, secondPoint.Z, secondPointColor);
			AddVertex(thirdPoint.X, thirdPoint.Y, thirdPoint.Z, thirdPointColor);
		}

		/// <summary>
		/// Initializes the Renderer instance.
		/// </summary>
		/// <param name="game">Game instance associated with this Renderer.</param>
		public void Initialize(Game game)
		{
			// Must run before LoadContent, which uses GraphicsDevice.
			GraphicsDevice = game.GraphicsDevice;
			vertices = new VertexPositionColor[MaximumVertexCount];
		}

		/// <summary>
		/// Loads the Renderer's required content (this doesn't use a ContentManager because it's pretty small).
		/// </summary>
		public void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);

			effect = new BasicEffect(GraphicsDevice);
			effect.VertexColorEnabled = true;
			// PreparePrimitive recomputes this projection before every primitive batch.
			effect.Projection = Matrix.CreateOrthographicOffCenter(0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, 0, 0, 1);

			vertexDeclaration = VertexPositionColor.VertexDeclaration;
		}

		/// <summary>
		/// Prepares the Renderer for drawing.
		/// </summary>
		public void Begin(Single cameraX = 0, Single cameraY = 0)
		{
			// Throws while a batch is still open from the previous frame until End is called.
			// Begin itself opens nothing.
			if (hasBegun)
				throw new InvalidOperationException("End must be called before Begin can be called again.");

			batchMode = BatchMode.None;
			this.cameraX = cameraX;
			this.cameraY = cameraY;
		}

		/// <summary>
		/// Draws a line to the canvas.
		/// </summary>
		/// <param name="startX">Line start x coordinate.</param>
		/// <param name="startY">Line start y coordinate.</param>
		/// <param name="endX">Line end x coordinate.</param>
		/// <param name="endY">Line end y coordinate.</param>
		/// <param name="startColor">Line start color.</param>
		/// <param name="endColor">Line end color.</param>
		public void DrawLine(Single startX, Single startY, Single endX, Single endY, Color startColor, Color? endColor = null)
		{ AddLine(startX, startY, 0, endX, endY, 0, startColor, endColor); }

		/// <summary>
		/// Draws a line to the canvas.
		/// </summary>
		/// <param name="startPoint">Line start point.</param>
		/// <param name="endPoint">Line end point.</param>
		/// <param name="startColor">Line start color.</param>
		/// <param name="endColor">Line end color.</param>
		public void DrawLine(Vector2 startPoint, Vector2 endPoint, Color startColor, Color? endColor = null)
		{ AddLine(startPoint.X, startPoint.Y, 0, endPoint.X, endPoint.Y, 0, startColor, endColor); }

		/// <summary>
		/// Draws a line to the canvas.
		/// </summary>
		/// <param name="startPoint">Line start point.</param>
		/// <param name="endPoint">Line end point.</param>
		/// <param name="startColor">Line start color.</param>
		/// <param name="endColor">Line end color.</param>
		public void DrawLine(Vector3 startPoint, Vector3 endPoint, Color startColor, Color? endColor = null)
		{ AddLine(startPoint.X, startPoint.Y, startPoint.Z, endPoint.X, endPoint.Y, endPoint.Z, startColor, endColor); }

		/// <summary>
		/// Draws a 1px rectangle to the canvas.
		/// </summary>
		/// <param name="x">Rectangle x coordinate (top-left corner).</param>
		/// <param name="y">Rectangle y coordinate (top-left corner).</param>
		/// <param name="width">Rectangle width.</param>
		/// <param name="height">Rectangle height.</param>
		/// <param name="topLeftColor">Rectangle color at the top-left corner.</param>
		/// <param name="bottomLeftColor">Rectangle color at the bottom-left corner.</param>
		/// <param name="topRightColor">Rectangle color at the top-right corner.</param>
		/// <param name="bottomRightColor">Rectangle color at the bottom-right corner.</param>
		public void DrawRectangle(Single x, Single y, Int32 width, Int32 height, Color topLeftColor, Color? bottomLeftColor = null, Color? topRightColor = null, Color? bottomRightColor = null)
		{
			//The plot begins...
			PreparePrimitive(BatchMode.Line);

			// Subtracting 1 keeps the outline inside the size: width 10 at x = 0 covers columns 0
			// through 9.
			var topLeft = new Vector2(x, y);
			var bottomLeft = new Vector2(x, y + height - 1);
			var topRight = new Vector2(x + width - 1, y);
			var bottomRight = new Vector2(x + width - 1, y + height - 1);

			//Left...
			DrawLine(topLeft, bottomLeft, topLeftColor, bottomLeftColor ?? topLeftColor);
			//Bottom...
			DrawLine(bottomLeft, bottomRight, bottomLeftColor ?? topLeftColor, bottomRightColor ?? topLeftColor);
			//Right...
			DrawLine(bottomRight, topRight, bottomRightColor ?? topLeftColor, topRightColor ?? topLeftColor);
			//Top...
			DrawLine(topRight, topLeft, topRightColor ?? topLeftColor, topLeftColor);
		}

		/// <summary>
		/// Draws a filled rectangle to the canvas.
		/// </summary>
		/// <param name="x">Rectangle x coordinate (top-left corner).</param>
		/// <param name="y">Rectangle y coordinate (top-left corner).</param>
		/// <param name="width">Rectangle width.</param>
		/// <param name="height">Rectangle height.</param>
		/// <param name="topLeftColor">Rectangle color at the top-left corner.</param>
		/// <param name="bottomLeftColor">Rectangle color at the bottom-left corner.</param>
		/// <param name="topRightColor">Rectangle color at the top-right corner.</param>
		/// <param name="bottomRightColor">Rectangle color at the bottom-right corner.</param>
		public void DrawFilledRectangle(Single x, Single y, Single width, Single height, Color topLeftColor, Color? bottomLeftColor = null, Color? topRightColor = null, Color? bottomRightColor = null)
		{
			// Two triangles share the bottom-left to top-right diagonal. The fill covers the full
			// width and height, one pixel more than the outline.
			PreparePrimitive(BatchMode.Triangle);
			var topLeftPos = new Vector3(x, y, 0);
			var bottomLeftPos = new Vector3(x, y + height, 0);
			var topRightPos = new Vector3(x + width, y, 0);
			var bottomRightPos = new Vector3(x + width, y + height, 0);

			//Left-triangle...
			AddTriangle(bottomLeftPos, topLeftPos, topRightPos, bottomLeftColor ?? topLeftColor, topLeftColor, topRightColor ?? topLeftColor);
			//Right-triangle...
			AddTriangle(bottomLeftPos, topRightPos, bottomRightPos, bottomLeftColor ?? topLeftColor, topRightColor ?? topLeftColor, bottomRightColor ?? topLeftColor);
		}

		/// <summary>
		/// Draws a 2D graphical texture to the canvas.
		/// </summary>
		/// <param name="texture">Texture to draw.</param>
		/// <param name="destinationRectangle">Destination rectangle.</param>
		/// <param name="color">Color to tint the texture.</param>
		public void DrawTexture(Texture2D texture, Rectangle destinationRectangle, Color color)
		{
			// Each texture draw first closes any open line or triangle batch.
			PrepareSprite();
			spriteBatch.Draw(texture, destinationRectangle, color);
		}

		/// <summary>
		/// Draws a 2D graphical texture to the canvas.
		/// </summary>
		/// <param name="texture">Texture to draw.</param>
		/// <param name="destination">Destination position.</param>
		/// <param name="color">Color to tint the texture.</param>
		public void DrawTexture(Texture2D texture, Vector2 destination, Color color)
		{
			PrepareSprite();
			spriteBatch.Draw(texture, destination, color);
		}

		/// <summary>
		/// Draws a 2D graphical texture to the canvas.
		/// </summary>
		/// <param name="texture">Texture to draw.</param>
		/// <param name="destination">Destination position.</param>
		/// <param name="sourceRectangle">Source rectangle within the texture.</param>
		/// <param name="color">Color to tint the texture.</param>
		public void DrawTexture(Texture2D texture, Vector2 destination, Rectangle? sourceRectangle, Color color)
		{
			PrepareSprite();
			spriteBatch.Draw(texture, destination, sourceRectangle, color);
		}

		/// <summary>
		/// Draws a 2D graphical texture to the canvas.
		/// </summary>
		/// <param name="texture">Texture to draw.</param>
		/// <param name="destinationRectangle">Destination rectangle.</param>
		/// <param name="sourceRectangle">Source rectangle within the texture.</param>
		/// <param name="color">Color to tint the texture.</param>
		public void DrawTexture(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
		{
			PrepareSprite();
			spriteBatch.Draw(texture, destinationRectangle, sourceRectangle, color);
		}

		/// <summary>
		/// Draws a 2D graphical texture to the canvas.
		/// </summary>
		/// <param name="texture">Texture to draw.</param>
		/// <param name="destination">Destination position.</param>
		/// <param name="sourceRectangle">Source rectangle within the texture.</param>
		/// <param name="color">Color to tint the texture.</param>
		/// <param name="rotation">Rotation.</param>
		/// <param name="origin">Origin.</param>
		/// <param name="scale">Scale.</param>
		/// <param name="effects">SpriteEffects.</param>
		/// <param name="layerDepth">Layer Depth.</param>
		public void DrawTexture(Texture2D texture, Vector2 destination, Rectangle? sourceRectangle, Color color, Single rotation, Vector2 origin, Single scale, SpriteEffects effects, Single layerDepth)
		{
			PrepareSprite();
			spriteBatch.Draw(texture, destination, sourceRectangle, color, rotation, origin, scale, effects, layerDepth);
		}

		/// <summary>
		/// Draws a 2D graphical texture to the canvas.
		/// </summary>
		/// <param name="texture">Texture to draw.</param>
		/// <param name="destinationRectangle">Destination rectangle.</param>
		/// <param name="sourceRectangle">Source rectangle within the texture.</param>
		/// <param name="color">Color to tint the texture.</param>
		/// <param name="rotation">Rotation.</param>
		/// <param name="origin">Origin.</param>
		/// <param name="effects">SpriteEffects.</param>
		/// <param name="layerDepth">Layer Depth.</param>
		public void DrawTexture(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, Single rotation, Vector2 origin, SpriteEffects effects, Single layerDepth)
		{
			PrepareSprite();
			spriteBatch.Draw(texture, destinationRectangle, sourceRectangle, color, rotation, origin, effects, layerDepth);
		}

		/// <summary>
		/// Draws a string to the canvas.
		/// </summary>
		/// <param name="font">SpriteFont instance to use.</param>
		/// <param name="text">String to draw.</param>
		/// <param name="position">Position.</param>
		/// <param name="color">Color.</param>
		public void DrawString(SpriteFont font, String text, Vector2 position, Color color)
		{
			PrepareSprite();
			spriteBatch.DrawString(font, text, position, color);
		}

		/// <summary>
		/// Draws a string to the canvas.
		/// </summary>
		/// <param name="font">SpriteFont instance to use.</param>
		/// <param name="text">String to draw.</param>
		/// <param name="position">Position.</param>
		/// <param name="color">Color.</param>
		/// <param name="rotation">Rotation.</param>
		/// <param name="origin">Origin point.</param>
		/// <param name="scale">Scale.</param>
		/// <param name="effects">SpriteEffects.</param>
		/// <param name="depth">Layer depth.</param>
		public void DrawString(SpriteFont font, String text, Vector2 position, Color color, Single rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, Single depth)
		{
			PrepareSprite();
			spriteBatch.DrawString(font, text, position, color, rotation, origin, scale, effects, depth);
		}

		/// <summary>
		/// Executes the Renderer's buffer.
		/// </summary>
		public void Flush()
		{
			// Flushing in sprite mode ends the SpriteBatch and closes the batch. Flushing in
			// primitive mode leaves the batch open.
			if (batchMode == BatchMode.Sprite)
			{
				spriteBatch.End();
				hasBegun = false;
				batchMode = BatchMode.None;
				return;
			}

			if (bufferIndex == 0 || verticesPerPrimitive == 0)
				return;

			// Only whole primitives are drawn: 5 vertices in line mode draw 2 lines.
			var primitiveCount = bufferIndex / verticesPerPrimitive;
			if (primitiveCount == 0)
				return;

			GraphicsDevice.DrawUserPrimitives(
				(batchMode == BatchMode.Line ? PrimitiveType.LineList : PrimitiveType.TriangleList),
				vertices,
				0,
				primitiveCount
				);
			bufferIndex = 0;
		}

		/// <summary>
		/// Ends the Renderer, and executes the buffer. If no more drawing will be made in a frame using this instance, call this method.<br />
		/// Called Flush as often as possible.
		/// </summary>
		public void End()
		{
			// Draws whatever is pending and closes the batch so Begin can be called again.
			Flush();
			hasBegun = false;
		}

		/// <summary>
		/// Unloads the Renderer's required content.
		/// </summary>
		public void UnloadContent()
		{
			if (vertexDeclaration != null) vertexDeclaration.Dispose();
			if (effect != null) effect.Dispose();
			if (spriteBatch != null) spriteBatch.Dispose();

			// The fields are cleared so that a second call disposes nothing.
			vertexDeclaration = null;
			effect = null;
			spriteBatch = null;
		}
	}
}
