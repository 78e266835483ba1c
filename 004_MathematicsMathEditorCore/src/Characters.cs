/*
 * A run of characters with one italic flag; Chars starts null.
 */
namespace Mathematics.MathEditor.Core
{
internal class Characters
{
   public Characters(bool italic)
   {
      Italic = italic;
   }

   public bool Italic { get; set; }

   public string Chars { get; set; }
}
}
