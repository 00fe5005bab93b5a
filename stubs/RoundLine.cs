// Stand-in for the XNA "RoundLine" sample (classes RoundLine and RoundLineManager plus its own
// RoundLine.fx effect), which the original game compiled into namespace OI2 and which no package
// registry serves. This is a small replacement written from the game's callers (PriceLine, DevLine):
// it draws each line as a band of width 2 x radius with round caps, in one colour, using MonoGame's
// own BasicEffect with VertexPositionColor triangles (no effect file of its own, no content needed).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace OI2
{
    /// <summary>
    /// A line from (x0, y0) to (x1, y1), in the units that the manager's viewProjection maps to clip space.
    /// </summary>
    public class RoundLine
    {
        internal readonly Vector2 P0;
        internal readonly Vector2 P1;

        public RoundLine(float x0, float y0, float x1, float y1)
        {
            P0 = new Vector2(x0, y0);
            P1 = new Vector2(x1, y1);
        }
    }

    /// <summary>
    /// Draws lists of RoundLines.
    /// </summary>
    public class RoundLineManager
    {
        // triangles per round cap (a half disc)
        private const int CapSegments = 8;
        // vertices per line: 2 triangles for the band, CapSegments triangles per cap
        private const int VerticesPerLine = (2 + 2 * CapSegments) * 3;

        private static readonly Vector2[] capDirections = BuildCapDirections();

        private GraphicsDevice device;
        private BasicEffect effect;
        private VertexPositionColor[] vertices = new VertexPositionColor[VerticesPerLine * 16];

        /// <summary>
        /// Prepare drawing on the device. The content manager is not needed (no effect file is loaded).
        /// </summary>
        public void Init(GraphicsDevice device, ContentManager content)
        {
            this.device = device;
            effect = new BasicEffect(device);
            effect.VertexColorEnabled = true;
            effect.TextureEnabled = false;
            effect.LightingEnabled = false;
            effect.World = Matrix.Identity;
            effect.View = Matrix.Identity;
        }

        /// <summary>
        /// Draw the lines, each 2 x radius wide with round ends, in the colour (its alpha is honoured),
        /// placed by viewProjection. time and technique (the sample's shader options) are not used.
        /// </summary>
        public void Draw(List<RoundLine> lines, float radius, Color color, Matrix viewProjection, float time, string technique)
        {
            if (lines.Count == 0)
                return;

            int needed = lines.Count * VerticesPerLine;
            if (vertices.Length < needed)
                vertices = new VertexPositionColor[Math.Max(needed, vertices.Length * 2)];

            int count = 0;
            foreach (RoundLine line in lines)
            {
                count = AddLine(line, radius, color, count);
            }

            BlendState oldblend = device.BlendState;
            DepthStencilState olddepth = device.DepthStencilState;
            RasterizerState oldrasterizer = device.RasterizerState;

            device.BlendState = BlendState.NonPremultiplied;
            device.DepthStencilState = DepthStencilState.None;
            device.RasterizerState = RasterizerState.CullNone;

            effect.Projection = viewProjection;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, count / 3);
            }

            device.BlendState = oldblend;
            device.DepthStencilState = olddepth;
            device.RasterizerState = oldrasterizer;
        }

        private int AddLine(RoundLine line, float radius, Color color, int index)
        {
            Vector2 p0 = line.P0;
            Vector2 p1 = line.P1;
            Vector2 dir = p1 - p0;
            float length = dir.Length();
            // a line of no length is drawn as a dot; its direction is arbitrary
            dir = length > 1e-5f ? dir / length : Vector2.UnitX;
            Vector2 normal = new Vector2(-dir.Y, dir.X);

            Vector2 a = p0 + normal * radius, b = p0 - normal * radius;
            Vector2 c = p1 + normal * radius, d = p1 - normal * radius;

            // band
            index = Add(a, b, c, color, index);
            index = Add(c, b, d, color, index);

            // half discs at both ends, facing away from the line (no overlap with the band)
            for (int i = 0; i < CapSegments; i++)
            {
                Vector2 u0 = capDirections[i], u1 = capDirections[i + 1];
                // cap at p1: angles measured from +normal through +dir to -normal
                Vector2 e0 = normal * u0.X + dir * u0.Y;
                Vector2 e1 = normal * u1.X + dir * u1.Y;
                index = Add(p1, p1 + e0 * radius, p1 + e1 * radius, color, index);
                // cap at p0: the mirror image, through -dir
                index = Add(p0, p0 - e0 * radius, p0 - e1 * radius, color, index);
            }
            return index;
        }

        private int Add(Vector2 a, Vector2 b, Vector2 c, Color color, int index)
        {
            vertices[index++] = new VertexPositionColor(new Vector3(a, 0), color);
            vertices[index++] = new VertexPositionColor(new Vector3(b, 0), color);
            vertices[index++] = new VertexPositionColor(new Vector3(c, 0), color);
            return index;
        }

        private static Vector2[] BuildCapDirections()
        {
            // unit vectors (cos, sin) of a half turn, from 0 to pi
            Vector2[] result = new Vector2[CapSegments + 1];
            for (int i = 0; i <= CapSegments; i++)
            {
                double angle = Math.PI * i / CapSegments;
                result[i] = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
            }
            return result;
        }
    }
}
