/*
 * Fills a caller-allocated array with target positions spread evenly over the unit square: a
 * single point, a row, a column or a grid. x rises from 0 to 1 across the width, and y falls from
 * 1 on the first row to 0 on the last. The 3D versions keep the same x and y and set z to 1. The
 * effect renderers choose the method by which sides are longer than one, so each width - 1 or
 * height - 1 divisor is at least one.
 */
using Torverex.Scripting.Compatibility;

namespace Sympholight.ContentTab.Thumbnails
{
   /// <summary>
   /// A factory for <see cref="Vector2D"/> target positions.
   /// </summary>
   internal static class Vector2DFactory
   {
       public static void FillPoint(Vector2D[] vectors)
       {
           vectors[0] = new Vector2D(0.0, 0.0);
       }

       public static void FillRow(Vector2D[] vectors, int width)
       {
           // Example: width 3 gives scale 0.5 and x values 0, 0.5 and 1.
           double scale = 1.0/(width - 1);
           for (int x = 0; x < width; x++) vectors[x] = new Vector2D(x*scale, 0.0);
       }

       public static void FillColumn(Vector2D[] vectors, int height)
       {
           double scale = 1.0/(height - 1);
           for (int y = 0; y < height; y++) vectors[y] = new Vector2D(0, 1.0 - y*scale);
       }

       public static void FillGrid(Vector2D[] vectors, int width, int height)
       {
           double xScale = 1.0/(width - 1);
           double yScale = 1.0/(height - 1);

           for (int y = 0; y < height; y++)
           {
               // Positions are stored row by row, with (x, y) at index y*width + x. For a 2x2
               // grid, index 1 is (1, 1) and index 2 is (0, 0).
               for (int x = 0; x < width; x++) vectors[(y*width) + x] = new Vector2D(x*xScale, 1.0 - y*yScale);
           }
       }
   }

   /// <summary>
   /// A factory for <see cref="Vector3D"/> target positions.
   /// </summary>
   internal static class Vector3DFactory
   {
       public static void FillPoint(Vector3D[] vectors)
       {
           // z is 1 in every 3D method, which matches the depth of 1.0 that the 3D renderer passes
           // to UpdateSize.
           vectors[0] = new Vector3D(0.0, 0.0, 1.0);
       }

       public static void FillRow(Vector3D[] vectors, int width)
       {
           double scale = 1.0/(width - 1);
           for (int x = 0; x < width; x++) vectors[x] = new Vector3D(x*scale, 0.0, 1.0);
       }

       public static void FillColumn(Vector3D[] vectors, int height)
       {
           double scale = 1.0/(height - 1);
           for (int y = 0; y < height; y++) vectors[y] = new Vector3D(0, 1.0 - y*scale, 1.0);
       }

       public static void FillGrid(Vector3D[] vectors, int width, int height)
       {
           double xScale = 1.0/(width - 1);
           double yScale = 1.0/(height - 1);

           for (int y = 0; y < height; y++)
           {
               for (int x = 0; x < width; x++) vectors[(y*width) + x] = new Vector3D(x*xScale, 1.0 - y*yScale, 1.0);
           }
       }
   }
}
