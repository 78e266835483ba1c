/*
 * Holds a font family by name; the name is not checked.
 */
namespace Mathematics.MathEditor.Core
{
public class FontFamily
{
   public FontFamily(string familyName)
   {
      FamilyName = familyName;
   }

   public string FamilyName { get; set; }
}
}
