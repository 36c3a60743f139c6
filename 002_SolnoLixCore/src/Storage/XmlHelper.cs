using System;
using System.Drawing;
using System.Xml.Linq;

using SolnoLix.Core.Extensions;
using SolnoLix.Core.Math;

namespace SolnoLix.Core.Storage
{
    /// <summary>
    /// Helper class for converting certain types to their XML respresentation.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Imports the specified XML asset.
        /// </summary>
        /// <typeparam name="TAsset">The type of the asset.</typeparam>
        /// <param name="element">The element.</param>
        /// <returns>The imported asset.</returns>
        public static TAsset Import<TAsset>(XElement element)
            where TAsset : IXmlAsset, new()
        {
            // The asset is built with its parameterless constructor and then populates itself from
            // the element.
            TAsset asset = new TAsset();
            asset.Import(element);

            return asset;
        }

        #region Conversions
        //--Point

        /// <summary>
        /// Converts an XElement to a Point object.
        /// </summary>
        /// <param name="element">XML representation</param>
        /// <param name="defaultValue">The return value should the supplied element be null.</param>
        /// <returns>Point object</returns>
        public static Point ElementToPoint(XElement element, Point? defaultValue = null)
        {
            // A null element is accepted only when a default is supplied. Every ElementTo* method
            // follows this rule.
            if (element == null && !defaultValue.HasValue)
                throw new ArgumentNullException("element", "The supplied XML element is null. Please ensure a valid element is passed or pass a default value.");

            if (element == null)
                return defaultValue.Value;

            // An element with text but no attributes is rejected before the individual attribute
            // checks.
            if (!element.HasAttributes)
                throw new ArgumentException("The supplied XML element is not in a valid format.\nElementToPoint supports <Point X=\"\" Y=\"\" />");

            int? x = null;
            int? y = null;

            // The explicit int conversion parses the attribute text with XML rules, so non-numeric
            // text throws FormatException rather than ArgumentException.
            if (element.Attribute("X") != null)
                x = (int)element.Attribute("X");
            else
                throw new ArgumentException("The supplied XML element is not in a valid format.\nElementToPoint supports <Point X=\"\" Y=\"\" />");

            if (element.Attribute("Y") != null)
                y = (int)element.Attribute("Y");
            else
                throw new ArgumentException("The supplied XML element is not in a valid format.\nElementToPoint supports <Point X=\"\" Y=\"\" />");

            // Both values are set by this point because each missing attribute throws above.
            return new Point(x.Value, y.Value);
        }

        /// <summary>
        /// Converts a Point object to its XML representation.
        /// </summary>
        /// <param name="elementName">Element name</param>
        /// <param name="value">Point value</param>
        /// <returns>XML element</returns>
        public static XElement PointToElement(string elementName, Point value)
        {
            // Writes the same X and Y attribute names that ElementToPoint reads, so the output
            // reads back unchanged.
            return new XElement(elementName,
                new XAttribute("X", value.X),
                new XAttribute("Y", value.Y));
        }
        #endregion

        #region Conversions
        //--Size

        /// <summary>
        /// Converts an XElement to a Size object.
        /// </summary>
        /// <param name="element">XML representation</param>
        /// <param name="defaultValue">The return value should the supplied element be null.</param>
        /// <returns>Size object</returns>
        public static Size ElementToSize(XElement element, Size? defaultValue = null)
        {
            if (element == null && !defaultValue.HasValue)
                throw new ArgumentNullException("element", "The supplied XML element is null. Please ensure a valid element is passed or pass a default value.");

            if (element == null)
                return defaultValue.Value;

            if (!element.HasAttributes)
                throw new ArgumentException("The supplied XML element is not in a valid format (doesn't contain any attributes.)\nElementToSize supports <Size Width=\"\" Height=\"\" />");

            int? width = null;
            int? height = null;

            // Width and Height are both required, and unlike Rectangle there are no alternative
            // attribute names.
            if (element.Attribute("Width") != null)
                width = (int)element.Attribute("Width");
            else
                throw new ArgumentException("The supplied XML element is not in a valid format (doesn't contain an X attribute.)\nElementToSize supports <Size Width=\"\" Height=\"\" />");

            if (element.Attribute("Height") != null)
                height = (int)element.Attribute("Height");
            else
                throw new ArgumentException("The supplied XML element is not in a valid format (doesn't contain a Y attribute.)\nElementToSize supports <Size Width=\"\" Height=\"\" />");

            return new Size(width.Value, height.Value);
        }

        /// <summary>
        /// Converts a size object to its XML representation.
        /// </summary>
        /// <param name="elementName">Element name</param>
        /// <param name="value">Size value</param>
        /// <returns>XML element</returns>
        public static XElement SizeToElement(string elementName, Size value)
        {
            // Writes the Width and Height names that ElementToSize expects.
            return new XElement(elementName,
                new XAttribute("Width", value.Width),
                new XAttribute("Height", value.Height));
        }
        #endregion

        #region Conversions
        //--Rectangle

        /// <summary>
        /// Converts an XElement to a Rectangle object.
        /// </summary>
        /// <param name="element">XML representation</param>
        /// <param name="defaultValue">The return value should the supplied element be null.</param>
        /// <returns>Rectangle object</returns>
        public static Rectangle ElementToRectangle(XElement element, Rectangle? defaultValue = null)
        {
            if (element == null && !defaultValue.HasValue)
                throw new ArgumentNullException("element", "The supplied XML element is null. Please ensure a valid element is passed or pass a default value.");

            if (element == null)
                return defaultValue.Value;

            if (!element.HasAttributes)
                throw new ArgumentException("The supplied XML element is not in a valid format.\nElementToRectangle supports <Rectangle [X/Left]=\"\" [Y/Top]=\"\" [Width/Right]=\"\" [Height/Bottom]=\"\" />");

            int? x = null;
            int? y = null;
            int? width = null;
            int? height = null;

            // X wins over Left when both are present. Y wins over Top in the same way below.
            if (element.Attribute("X") != null)
                x = (int)element.Attribute("X");
            else if (element.Attribute("Left") != null)
                x = (int)element.Attribute("Left");

            if (!x.HasValue)
                throw new ArgumentException("The supplied XML element is not in a valid format.\nElementToRectangle supports <Rectangle [X/Left]=\"\" [Y/Top]=\"\" [Width/Right]=\"\" [Height/Bottom]=\"\" />");


            if (element.Attribute("Y") != null)
                y = (int)element.Attribute("Y");
            else if (element.Attribute("Top") != null)
                y = (int)element.Attribute("Top");

            if (!y.HasValue)
                throw new ArgumentException("The supplied XML element is not in a valid format.\nElementToRectangle supports <Rectangle [X/Left]=\"\" [Y/Top]=\"\" [Width/Right]=\"\" [Height/Bottom]=\"\" />");


            // Right is an edge, so it is turned into a width by subtracting the X resolved above,
            // which is why X must be parsed first. For example, X=10 and Right=50 give Width 40.
            // Width wins over Right.
            if (element.Attribute("Width") != null)
                width = (int)element.Attribute("Width");
            else if (element.Attribute("Right") != null)
                width = (int)element.Attribute("Right") - x;

            if (!width.HasValue)
                throw new ArgumentException("The supplied XML element is not in a valid format.\nElementToRectangle supports <Rectangle [X/Left]=\"\" [Y/Top]=\"\" [Width/Right]=\"\" [Height/Bottom]=\"\" />");


            // Bottom is likewise turned into a height from Y, so Top=5 and Bottom=25 give Height
            // 20.
            if (element.Attribute("Height") != null)
                height = (int)element.Attribute("Height");
            else if (element.Attribute("Bottom") != null)
                height = (int)element.Attribute("Bottom") - y;

            if (!height.HasValue)
                throw new ArgumentException("The supplied XML element is not in a valid format.\nElementToRectangle supports <Rectangle [X/Left]=\"\" [Y/Top]=\"\" [Width/Right]=\"\" [Height/Bottom]=\"\" />");


            // A Right below X or a Bottom below Y produces a negative size, which is passed
            // through as is.
            return new Rectangle(x.Value, y.Value, width.Value, height.Value);
        }

        /// <summary>
        /// Converts a Rectangle object to its XML representation.
        /// </summary>
        /// <param name="ElementName">Element name</param>
        /// <param name="Value">Rectangle value</param>
        /// <returns>XML element</returns>
        public static XElement RectangleToElement(string ElementName, Rectangle Value)
        {
            // Always writes the X/Y/Width/Height form, never Left/Top/Right/Bottom.
            return new XElement(ElementName,
                new XAttribute("X", Value.X),
                new XAttribute("Y", Value.Y),
                new XAttribute("Width", Value.Width),
                new XAttribute("Height", Value.Height));
        }
        #endregion

        #region Conversions
        //--Color

        /// <summary>
        /// Converts an XElement to a Color object.
        /// </summary>
        /// <param name="element">XML representation</param>
        /// <param name="defaultValue">The return value should the supplied element be null.</param>
        /// <returns>Color object</returns>
        public static Color ElementToColor(XElement element, Color? defaultValue = null)
        {
            if (element == null && !defaultValue.HasValue)
                throw new ArgumentNullException("element", "The supplied XML element is null. Please ensure a valid element is passed or pass a default value.");

            if (element == null)
                return defaultValue.Value;

            if (!element.HasAttributes)
                throw new ArgumentException("The supplied XML element is not in a valid format.\nElementToColor supports <Vector4 [A=\"\"] {R/H}=\"\" {G/S}=\"\" {B/V}=\"\" />");

            bool isPremultiplied = false;

            if (element.Attribute("IsPremultiplied") != null)
                isPremultiplied = (bool)element.Attribute("IsPremultiplied");

            // When A is absent, alpha defaults to 255. R, G and B have no default and are
            // required.
            int A = 255;

            if (element.Attribute("A") != null)
                A = (int)element.Attribute("A");

            int R;

            if (element.Attribute("R") != null)
                R = (int)element.Attribute("R");
            else
                throw new ArgumentException("The supplied XML element is not in a valid format.\nElementToColor supports <Vector4 [A=\"\"] {R/H}=\"\" {G/S}=\"\" {B/V}=\"\" />");

            int G;

            if (element.Attribute("G") != null)
                G = (int)element.Attribute("G");
            else
                throw new ArgumentException("The supplied XML element is not in a valid format.\nElementToColor supports <Vector4 [A=\"\"] {R/H}=\"\" {G/S}=\"\" {B/V}=\"\" />");

            int B;

            if (element.Attribute("B") != null)
                B = (int)element.Attribute("B");
            else
                throw new ArgumentException("The supplied XML element is not in a valid format.\nElementToColor supports <Vector4 [A=\"\"] {R/H}=\"\" {G/S}=\"\" {B/V}=\"\" />");

            // FromArgb throws ArgumentException if any component is outside 0–255, so out-of-range
            // XML values fail here rather than being clamped.
            return Color.FromArgb(A, R, G, B);
        }

        /// <summary>
        /// Converts a Color object to its XML representation.
        /// </summary>
        /// <param name="elementName">The name of the element.</param>
        /// <param name="value">The color value.</param>
        /// <returns>
        /// XML element
        /// </returns>
        public static XElement ColorToElement(string elementName, Color value)
        {
            // Writes the four channels as 0–255 values under the names ElementToColor reads.
            return new XElement(elementName,
                new XAttribute("A", value.A),
                new XAttribute("R", value.R),
                new XAttribute("G", value.G),
                new XAttribute("B", value.B));
        }
        #endregion

        #region Conversions
        //--Angle

        /// <summary>
        /// Converts an XElement to an Angle object.
        /// </summary>
        /// <param name="element">XML representation</param>
        /// <param name="defaultValue">The return value should the supplied element be null.</param>
        /// <returns>Angle object</returns>
        public static Angle ElementToAngle(XElement element, Angle? defaultValue = null)
        {
            if (element == null && !defaultValue.HasValue)
                throw new ArgumentNullException("element", "The supplied XML element is null. Please ensure a valid element is passed or pass a default value.");

            if (element == null)
                return defaultValue.Value;

            // Only Units="degrees" selects the integer conversion, and any other Units value or
            // none reads the text as a float. A degrees value must be a whole number, since "45.5"
            // makes the int conversion throw FormatException.
            XAttribute angleUnits = element.Attribute("Units");

            if (angleUnits != null && (string)angleUnits == "degrees")
                return new Angle((int)element);

            return new Angle((float)element);
        }

        /// <summary>
        /// Converts an Angle object to its XML representation.
        /// </summary>
        /// <param name="elementName">The name of the element.</param>
        /// <param name="value">The angle value.</param>
        /// <returns>
        /// XML element
        /// </returns>
        public static XElement AngleToElement(string elementName, Angle value)
        {
            // Writes Radians with no Units attribute, so ElementToAngle reads it back through the
            // float path.
            return new XElement(elementName, value.Radians);
        }
        #endregion

        #region Conversions
        //--Misc

        /// <summary>
        /// Converts an XElement to its basic value.
        /// </summary>
        /// <param name="element">XML representation</param>
        /// <param name="defaultValue">The return value should the supplied element be null.</param>
        /// <returns>The value of the element.</returns>
        public static float ElementToSingle(XElement element, float? defaultValue = null)
        {
            if (element == null && !defaultValue.HasValue)
                throw new ArgumentNullException("element", "The supplied XML element is null. Please ensure a valid element is passed or pass a default value.");

            if (element == null)
                return defaultValue.Value;

            // XElement conversions parse with invariant XML rules, so "." is the decimal separator
            // whatever the current culture.
            return (float)element;
        }

        /// <summary>
        /// Converts an XElement to its basic value.
        /// </summary>
        /// <param name="element">XML representation</param>
        /// <param name="defaultValue">The return value should the supplied element be null.</param>
        /// <returns>The value of the element.</returns>
        public static int ElementToInt(XElement element, int? defaultValue = null)
        {
            if (element == null && !defaultValue.HasValue)
                throw new ArgumentNullException("element", "The supplied XML element is null. Please ensure a valid element is passed or pass a default value.");

            if (element == null)
                return defaultValue.Value;

            return (int)element;
        }

        /// <summary>
        /// Converts an XElement to its basic value.
        /// </summary>
        /// <param name="element">XML representation</param>
        /// <param name="defaultValue">The return value should the supplied element be null.</param>
        /// <returns>The value of the element.</returns>
        public static long ElementToLong(XElement element, long? defaultValue = null)
        {
            if (element == null && !defaultValue.HasValue)
                throw new ArgumentNullException("element", "The supplied XML element is null. Please ensure a valid element is passed or pass a default value.");

            if (element == null)
                return defaultValue.Value;

            return (long)element;
        }

        /// <summary>
        /// Converts an XElement to its basic value.
        /// </summary>
        /// <param name="element">XML representation</param>
        /// <param name="defaultValue">The return value should the supplied element be null.</param>
        /// <returns>The value of the element.</returns>
        public static bool ElementToBoolean(XElement element, bool? defaultValue = null)
        {
            if (element == null && !defaultValue.HasValue)
                throw new ArgumentNullException("element", "The supplied XML element is null. Please ensure a valid element is passed or pass a default value.");

            if (element == null)
                return defaultValue.Value;

            // Parses with XML Schema boolean rules, so "1" and "0" are accepted as well as true
            // and false.
            return (bool)element;
        }

        /// <summary>
        /// Converts an XElement to its basic value.
        /// </summary>
        /// <param name="element">XML representation</param>
        /// <param name="defaultValue">The return value should the supplied element be null.</param>
        /// <returns>The value of the element.</returns>
        public static string ElementToString(XElement element, string defaultValue = null)
        {
            // A null default means "no default" here, so this method never returns null.
            if (element == null && defaultValue == null)
                throw new ArgumentNullException("element", "The supplied XML element is null. Please ensure a valid element is passed or pass a default value.");

            if (element == null)
                return defaultValue;

            // The string conversion returns the concatenated text of the element and all its
            // descendants.
            return (string)element;
        }
        #endregion

        #region Conversions
        //--Enum

        /// <summary>
        /// Converts an XElement to the specified type.
        /// </summary>
        /// <param name="element">XML representation</param>
        /// <param name="defaultValue">The return value should the supplied element be null.</param>
        /// <returns>The parsed enum value.</returns>
        public static TEnum ElementToEnum<TEnum>(XElement element, TEnum? defaultValue = null)
            where TEnum : struct
        {
            if (element == null && !defaultValue.HasValue)
                throw new ArgumentNullException("element", "The supplied XML element is null. Please ensure a valid element is passed or pass a default value.");

            if (element == null)
                return defaultValue.Value;

            // Accepts member names or numeric text, case-sensitively. An unknown name, or a TEnum
            // that is not an enum, throws ArgumentException.
            return (TEnum)Enum.Parse(typeof(TEnum), (string)element);
        }
        #endregion
    }
}
