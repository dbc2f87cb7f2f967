/*
 * Converts between FontFamily objects and the text that names them. Text is passed to the
 * FontFamily constructor, and a family is written back as its Source. The overrides replace
 * ValueConverter defaults, which report no handled names.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

sealed class FontFamilyConverter : ValueConverter<FontFamily>
{
    public FontFamilyConverter()
    {

    }

    #region ValueConverter interface.


    public override FontFamily ConvertFromString(string text)
    {
        return new FontFamily(text);
    }

    public override string ConvertToString(FontFamily value)
    {
        return value.Source;
    }

    #endregion ValueConverter interface.
    #region StandardValueSet interface.

    /// <summary>
    /// Builds a new array of family names on every call. The names are fixed here and are not
    /// checked against installed fonts.
    /// </summary>
    public override string[] HandledTypeNames
    {
        get
        {
            return new string[]
            {
                "Arial", 
"Arial Narrow", 
"Arial Narrow Bold", 
"Arial Narrow Bold Italic", 
"Arial Narrow Italic", 
"Arial Rounded MT Bold", 
"Arial Unicode MS", 
"Arial Black", 
"British Library", 
"British Library Bold", 
"British Library Italic", 
"Caflisch Script", 
"Calisto MT", 
"Calisto MT Bold", 
"Calisto MT Bold Italic", 
"Calisto MT Italic", 
"Cambria", 
"Cambria Bold", 
"Cambria Bold Italic", 
"Cambria Italic", 
"Cambria Math", 
"Cambria Math Bold", 
"Cambria Math Bold Italic", 
"Cambria Math Italic"
            };
        }
    }

    /// <summary>
    /// This stays false even though HandledTypeNames is non-null, so the flag reports no standard
    /// value set.
    /// </summary>
    public override bool SupportsStandardValuesSet
    {
        get
        {
            return false;
        }
    }

    #endregion StandardValueSet interface.

}
