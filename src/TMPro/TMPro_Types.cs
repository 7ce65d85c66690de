/*
 * Declares the enums and plain data structs shared by text layout and mesh building: alignment and
 * anchor choices, style bits, masking modes, and records for characters, lines, metrics, mesh
 * arrays and word-wrap progress. The structs hold fields only and no logic. WordWrapState nests a
 * LineInfo, so copying one copies that line record by value.
 */
using UnityEngine;

namespace TMPro
{
    public enum AlignmentTypes
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Justified = 3
    }

    /// <summary>
    /// The first nine values walk a 3x3 grid row by row, where value = row * 3 + column; for
    /// example BottomRight is 2 * 3 + 2 = 8. BaseLine, at 9, lies outside that grid.
    /// </summary>
    public enum AnchorPositions
    {
        TopLeft = 0,
        Top = 1,
        TopRight = 2,
        Left = 3,
        Center = 4,
        Right = 5,
        BottomLeft = 6,
        Bottom = 7,
        BottomRight = 8,
        BaseLine = 9
    }

    public enum Compute_DistanceTransform_EventTypes
    {
        Processing = 0,
        Completed = 1
    }

    /// <summary>
    /// Values are bits (Bold 1, Italic 2, Underline 4), and each combination is their sum, so
    /// BoldItalicUnderline is 1 + 2 + 4 = 7; all eight values from 0 to 7 have a name.
    /// </summary>
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        BoldItalic = 3,
        BoldUnderline = 5,
        BoldItalicUnderline = 7,
        ItalicUnderline = 6
    }

    public struct LineInfo
    {
        public int characterCount;
        public int spaceCount;
        public int wordCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float lineLength;
        public Extents lineExtents;
    }

    public enum MaskingOffsetMode
    {
        Percentage = 0,
        Pixel = 1
    }

    public enum MaskingTypes
    {
        MaskOff = 0,
        MaskHard = 1,
        MaskSoft = 2
    }

    /// <summary>
    /// The line, character, index and vertex fields are short, so values above 32767 cannot be
    /// stored in them.
    /// </summary>
    public struct TMPro_CharacterInfo
    {
        public char character;
        public short lineNumber;
        public short charNumber;
        public short index;
        public short vertexIndex;
        public Vector3 bottomLeft;
        public Vector3 topRight;
        public float topLine;
        public float baseLine;
        public float bottomLine;
        public float aspectRatio;
        public float scale;
        public Color32 color;
        public FontStyles style;
        public bool isVisible;
    }

    /// <summary>
    /// Every field is an array, so copying this struct copies references and both copies share the
    /// same vertex data.
    /// </summary>
    public struct TMPro_MeshInfo
    {
        public Vector3[] vertices;
        public Vector2[] uv0s;
        public Vector2[] uv2s;
        public Color32[] vertexColors;
        public Vector3[] normals;
        public Vector4[] tangents;
    }

    public struct TMPro_TextMetrics
    {
        public int characterCount;
        public int wordCount;
        public int spaceCount;
        public int lineCount;
        public Rect textRect;
    }

    public enum TextureMappingOptions
    {
        Character = 0,
        Line = 1,
        Paragraph = 2,
        MatchAspect = 3
    }

    public struct WordWrapState
    {
        public int previous_WordBreak;
        public int total_CharacterCount;
        public int visible_CharacterCount;
        public float maxLineLength;
        public int wordCount;
        public FontStyles fontStyle;
        public float fontScale;
        public float xAdvance;
        public float baselineOffset;
        public LineInfo lineInfo;
        public Color32 vertexColor;
        public Extents meshExtents;
    }
}
