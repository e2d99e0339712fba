/*
 * Turns a door or window instance into left or right mark text taken from an SDConfig.
 * GetSwingDirection reads the IFC operation string stored on the instance's type and maps it to a
 * SwingDirection through GetSwingDirectionFromIfcOperation. It reverses the side when the instance
 * is mirrored in exactly one of hand or facing. GetMark may reverse the side again per config,
 * then picks MarkLeft or MarkRight, returning null when the operation has no side. GetFlip is a
 * separate, simpler rule based only on HandFlipped.
 */
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Config;

using Autodesk.Revit.DB;


namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SwingDirection.Controllers
{
    class SwingDirectionAnalizer
    {
        /// <summary>
        /// Example: a SingleSwingRight type gives IsLeft true. With HandFlipped true and
        /// FacingFlipped false this becomes false, so MarkRight is returned, or MarkLeft when
        /// InversedSwingDirection is set.
        /// </summary>
        public static string GetMark(FamilyInstance element, SDConfig config)
        {
            string result = null;
            SwingDirection swingDirection = GetSwingDirection(element);
            // The non-short-circuit & gives the same result as && here, since both operands are
            // plain bools.
            if (swingDirection.HasSwingDirection & config.InversedSwingDirection)
            {
                swingDirection.IsLeft = !swingDirection.IsLeft;
            }
            if (swingDirection.HasSwingDirection)
            {
                if (swingDirection.IsLeft)
                {
                    result = config.MarkLeft;
                }
                else
                {
                    result = config.MarkRight;
                }
            }
            return result;
        }
        /// <summary>
        /// Ignores the IFC operation: HandFlipped alone selects MarkRight, otherwise MarkLeft. A
        /// null element yields an empty string.
        /// </summary>
        public static string GetFlip(FamilyInstance element, SDConfig config)
        {
            if (element == null)
            {
                return "";
            }
            string result = "";
            if (element .HandFlipped)
            {

                result = config.MarkRight;
            }
            else
            {
                result = config.MarkLeft;

            }
            return result;
        }
        /// <summary>
        /// Expects a non-null element, since Symbol is read without a check. When the parameter is
        /// absent, the default object remains, and it reports a left swing.
        /// </summary>
        public static SwingDirection GetSwingDirection(FamilyInstance element)
        {
           SwingDirection swingDirection = new SwingDirection();
            Parameter operationParameter = element.Symbol.get_Parameter(BuiltInParameter.IFC_PARAMETER_VALUE);
            if (operationParameter != null)
            {
                string operation = operationParameter.AsString();
                swingDirection = GetSwingDirectionFromIfcOperation(operation);
            }
            // A single mirror flips the side; flipping both hand and facing cancels out, as does
            // flipping neither.
            if (swingDirection.HasSwingDirection && element.HandFlipped ^ element.FacingFlipped)
            {
                swingDirection.IsLeft = !swingDirection.IsLeft;
            }
            return swingDirection;
        }
        /// <summary>
        /// Only the exact spellings below are recognised. Any other string, null included, returns
        /// the default object (HasSwingDirection true, IsLeft true).
        /// </summary>
        private static SwingDirection GetSwingDirectionFromIfcOperation(string operation)
        {
            SwingDirection swingDirection = new SwingDirection();
            switch (operation)
            {
                // For swing types, the IFC Left names set IsLeft false and the Right names set it
                // true. The sliding names further down map Left to true.
                case "SingleSwingLeft":
                    swingDirection.HasSwingDirection = true;
                    swingDirection.IsLeft = false;
                    swingDirection.IsDoubleDoor = false;
                    break;

                case "SingleSwingRight":
                    swingDirection.HasSwingDirection = true;
                    swingDirection.IsLeft = true;
                    swingDirection.IsDoubleDoor = false;
                    break;

                // Types without a single side set HasSwingDirection false, so IsLeft keeps its
                // default and GetMark returns null.
                case "DoubleDoorSingleSwing":
                    swingDirection.HasSwingDirection = false;
                    swingDirection.IsDoubleDoor = true;
                    break;

                case "DoubleSwingLeft":
                    swingDirection.HasSwingDirection = true;
                    swingDirection.IsLeft = false;
                    swingDirection.IsDoubleDoor = true;
                    break;

                case "DoubleSwingRight":
                    swingDirection.HasSwingDirection = true;
                    swingDirection.IsLeft = true;
                    swingDirection.IsDoubleDoor = true;
                    break;

                case "DoubleDoorDoubleSwing":
                    swingDirection.HasSwingDirection = false;
                    swingDirection.IsDoubleDoor = true;
                    break;

                case "DoubleDoorSingleSwingOppositeLeft":
                    swingDirection.HasSwingDirection = true;
                    swingDirection.IsLeft = false;
                    swingDirection.IsDoubleDoor = true;
                    break;

                case "DoubleDoorSingleSwingOppositeRight":
                    swingDirection.HasSwingDirection = true;
                    swingDirection.IsLeft = true;
                    swingDirection.IsDoubleDoor = true;
                    break;

                case "SlidingToLeft":
                    swingDirection.HasSwingDirection = true;
                    swingDirection.IsLeft = true;
                    swingDirection.IsDoubleDoor = false;
                    break;

                case "SlidingToRight":
                    swingDirection.HasSwingDirection = true;
                    swingDirection.IsLeft = false;
                    swingDirection.IsDoubleDoor = false;
                    break;

                case "DoubleDoorSliding":
                    swingDirection.HasSwingDirection = false;
                    swingDirection.IsDoubleDoor = true;
                    break;

                // The folding cases leave HasSwingDirection at its default of true, so they still
                // produce a mark.
                case "FoldingToLeft":
                    swingDirection.IsLeft = true;
                    swingDirection.IsDoubleDoor = false;
                    break;

                case "FoldingToRight":

                    swingDirection.IsLeft = false;
                    swingDirection.IsDoubleDoor = false;
                    break;

                case "DoubleDoorFolding":

                    swingDirection.HasSwingDirection = false;
                    swingDirection.IsDoubleDoor = true;
                    break;

                case "Revolving":
                    swingDirection.HasSwingDirection = false;
                    swingDirection.IsDoubleDoor = false;
                    break;

                case "RollingUp":
                    swingDirection.HasSwingDirection = false;
                    swingDirection.IsDoubleDoor = false;
                    break;

                case "UserDefined":
                    swingDirection.HasSwingDirection = false;
                    swingDirection.IsDoubleDoor = false;
                    break;

                case "NotDefined":
                    swingDirection.HasSwingDirection = false;
                    swingDirection.IsDoubleDoor = false;
                    break;

                case "DoubleDoorSingleSwingLeft":
                    swingDirection.HasSwingDirection = true;
                    swingDirection.IsLeft = false;
                    swingDirection.IsDoubleDoor = true;
                    break;

                case "DoubleDoorSingleSwingRight":
                    swingDirection.HasSwingDirection = true;
                    swingDirection.IsLeft = true;
                    swingDirection.IsDoubleDoor = true;
                    break;
            }
            return swingDirection;
        }

        /// <summary>
        /// Result holder. Its defaults (has a side, left, single door) are what callers get when
        /// nothing overrides them.
        /// </summary>
        public class SwingDirection
        {
            public bool HasSwingDirection = true;
            public bool IsLeft = true;
            public bool IsDoubleDoor = false;
        }


    }
}
