/*
 * Named colours as brushes holding hex colour strings. Each static property builds a new Brush on
 * every read, so changing one instance's Color does not change later reads.
 */
namespace Mathematics.MathEditor.Core
{
public class Brush
{
   public Brush(string color)
   {
      Color = color;
   }

   public string Color { get; set; }

   public static Brush Black => new Brush("#000000");

   public static Brush White => new Brush("#FFFFFF");

   public static Brush Red => new Brush("#FC0000");

   public static Brush Green => new Brush("#70AD72");

   public static Brush DarkGreen => new Brush("#3d7a3f");

   public static Brush Gray => new Brush("#D3D3D3");

   public static Brush Blue => new Brush("#6199D8");

   public static Brush Orange => new Brush("#FCDB00");
}
}
