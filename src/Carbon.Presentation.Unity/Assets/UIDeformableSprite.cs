/*
 * A UI image that draws its sprite as one quad whose four corners can be moved on their own. When
 * Unity rebuilds the mesh, OnPopulateMesh calls GenerateSimpleSprite. That method takes the padded
 * drawing rect and the sprite's outer UVs, passes each rect corner through GetValueForCorner as
 * CornerPositionType directs, and hands the results to AddQuad. After editing the corner fields,
 * call ApplyVertices so the mesh is rebuilt.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Core;
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// Based on http://answers.unity3d.com/questions/1003224/ui-image-unevenscaled-rotated-and-skewed-edges.html
    /// </summary>
    [Serializable]
	[ExecuteInEditMode]
	public class UIDeformableSprite : Image {
		#region Fields

		/// <summary>
		/// Chooses how GetValueForCorner reads the four corner fields below.
		/// </summary>
		public CornerPositions CornerPositionType;

	    /// <summary>
	    /// WorldPosition mode returns these unchanged as vertex positions. Multiplier mode scales
	    /// the rect corner by them component by component, so the default zero vectors fold every
	    /// corner onto the origin. Offset mode adds them to the rect corner. Example for rect
	    /// corner (10,20): a point of (2,0.5,1) gives (20,10,0) as a multiplier and (12,20.5,1) as
	    /// an offset.
	    /// </summary>
	    public Vector3 BottomLeftPoint;
		public Vector3 TopLeftPoint;
	    public Vector3 TopRightPoint;
		public Vector3 BottomRightPoint;

		public enum CornerPositions {
		    WorldPosition,
		    Multiplier,
		    Offset,
		}

		private enum Corner {
		    BottomLeft,
		    TopLeft,
		    TopRight,
		    BottomRight,
		}

        #endregion

        #region Methods

        [MethodImpl(Optimization.Inline)]
	    public void ApplyVertices() {
            this.SetVerticesDirty();
        }

        [MethodImpl(Optimization.Inline)]
        protected override void OnPopulateMesh(VertexHelper vertex) {
			this.GenerateSimpleSprite(vertex);
		}

		// Generate vertices for a simple Image.
		[MethodImpl(Optimization.Inline)]
		private void GenerateSimpleSprite(VertexHelper vertex) {
		    // Clearing comes before the null check, so an image with no sprite draws nothing
		    // instead of keeping the old mesh.
		    vertex.Clear();
		    if (this.sprite == null) {
		        return;
		    }

            // Get and draw the current rectangle for the image.
            Vector4 drawingDimensions = GetDrawingDimensions(false);

            // Use the full packed UV.
            Vector4 v = DataUtility.GetOuterUV(this.sprite);

			float uvMinX = v.x;
			float uvMinY = v.y;
			float uvMaxX = v.z;
			float uvMaxY = v.w;

			// drawingDimensions holds (xMin, yMin, xMax, yMax), so each corner takes one x and one
			// y from it.
			Vector2 bottomLeft = new Vector2(drawingDimensions.x, drawingDimensions.y);
			Vector2 topLeft = new Vector2(drawingDimensions.x, drawingDimensions.w);
			Vector2 topRight = new Vector2(drawingDimensions.z, drawingDimensions.w);
			Vector2 bottomRight = new Vector2(drawingDimensions.z, drawingDimensions.y);

            Vector3 localBottomLeftPoint = this.GetValueForCorner(Corner.BottomLeft, bottomLeft);
            Vector3 localTopLeftPoint = this.GetValueForCorner(Corner.TopLeft, topLeft);
            Vector3 localTopRightPoint = this.GetValueForCorner(Corner.TopRight, topRight);
            Vector3 localBottomRightPoint = this.GetValueForCorner(Corner.BottomRight, bottomRight);


            // Each UV corner is paired with the matching position corner, so the texture stretches
            // with the moved corners.
            this.AddQuad(vertex, localBottomLeftPoint, localTopLeftPoint, localTopRightPoint, localBottomRightPoint, new Vector3(uvMinX, uvMinY), new Vector3(uvMinX, uvMaxY), new Vector3(uvMaxX, uvMaxY), new Vector3(uvMaxX, uvMinY));
        }

        [MethodImpl(Optimization.Inline)]
        private void AddQuad(VertexHelper vertexHelper, Vector3 bottomLeft, Vector3 topLeft, Vector3 topRight, Vector3 bottomRight, Vector3 uvBottoLeft, Vector3 uvTopLeft, Vector3 uvTopRight, Vector3 uvBottomRight) {
            // New indices start after any vertices already in the helper. Integer division assumes
            // the count is a multiple of four: with 8 vertices, quadCount is 2 and this quad uses
            // indices 8 to 11. After the Clear in GenerateSimpleSprite it starts at 0.
            int quadCount = vertexHelper.currentVertCount / 4;

	        int bottomLeftIndex = quadCount * 4;
	        int topLeftIndex = quadCount * 4 + 1;
	        int topRightIndex = quadCount * 4 + 2;
	        int bottomRightIndex = quadCount * 4 + 3;

	        vertexHelper.AddVert(bottomLeft, this.color, uvBottoLeft);
	        vertexHelper.AddVert(topLeft, this.color, uvTopLeft);
	        vertexHelper.AddVert(topRight, this.color, uvTopRight);
	        vertexHelper.AddVert(bottomRight, this.color, uvBottomRight);

	        // The two triangles share the bottom-left to top-right diagonal and use the same
	        // winding order.
	        vertexHelper.AddTriangle(bottomLeftIndex, topLeftIndex, topRightIndex);
	        vertexHelper.AddTriangle(bottomLeftIndex, topRightIndex, bottomRightIndex);
	    }

		[MethodImpl(Optimization.Inline)]
		private Vector3 GetValueForCorner(Corner corner, Vector3 defaultValue) {
			// A corner or mode value outside the handled enum members throws NotSupportedException
			// and does not fall back to the undeformed rect.
			switch (this.CornerPositionType) {
				case CornerPositions.WorldPosition:
					switch (corner) {
						case Corner.BottomLeft:
							return this.BottomLeftPoint;
						case Corner.TopLeft:
							return this.TopLeftPoint;
						case Corner.TopRight:
							return this.TopRightPoint;
						case Corner.BottomRight:
							return this.BottomRightPoint;
                        default:
                            throw new NotSupportedException($"Unhandled type: {this.CornerPositionType}");
                    }
				case CornerPositions.Multiplier:
					switch (corner) {
						case Corner.BottomLeft:
							return Vector3.Scale(defaultValue, this.BottomLeftPoint);
						case Corner.TopLeft:
							return Vector3.Scale(defaultValue, this.TopLeftPoint);
						case Corner.TopRight:
							return Vector3.Scale(defaultValue, this.TopRightPoint);
						case Corner.BottomRight:
							return Vector3.Scale(defaultValue, this.BottomRightPoint);
                        default:
                            throw new NotSupportedException($"Unhandled type: {this.CornerPositionType}");
                    }
				case CornerPositions.Offset:
					switch (corner) {
						case Corner.BottomLeft:
							return defaultValue + this.BottomLeftPoint;
						case Corner.TopLeft:
                            return defaultValue + this.TopLeftPoint;
						case Corner.TopRight:
							return defaultValue + this.TopRightPoint;
						case Corner.BottomRight:
							return defaultValue + this.BottomRightPoint;
                        default:
                            throw new NotSupportedException($"Unhandled type: {this.CornerPositionType}");
                    }
			}
			throw new NotSupportedException($"Unhandled type: {this.CornerPositionType}");
		}

		/// <summary>
		/// Returns the area of the pixel adjusted rect covered by the sprite, with its padding removed
		/// </summary>
		[MethodImpl(Optimization.Inline)]
		private Vector4 GetDrawingDimensions(bool shouldPreserveAspect) {
			// Padding is in sprite pixels for left, bottom, right and top. It is turned into
			// fractions of the sprite size and then mapped onto the pixel-adjusted rect. Example:
			// a sprite 100 wide with left padding 10 and right padding 20 gives 0.1 and 0.8. On a
			// rect at x 0 with width 200, that draws from 20 to 160.
			var padding = this.sprite == null ? Vector4.zero : DataUtility.GetPadding(this.sprite);
			var size = this.sprite == null ? Vector2.zero : new Vector2(this.sprite.rect.width, this.sprite.rect.height);

			Rect r = this.GetPixelAdjustedRect();

			int spriteW = Mathf.RoundToInt(size.x);
			int spriteH = Mathf.RoundToInt(size.y);

			var v = new Vector4(
				padding.x / spriteW,
				padding.y / spriteH,
				(spriteW - padding.z) / spriteW,
				(spriteH - padding.w) / spriteH);

			v = new Vector4(
				r.x + r.width * v.x,
				r.y + r.height * v.y,
				r.x + r.width * v.z,
				r.y + r.height * v.w
			);

			return v;
		}
		#endregion
	}
}
