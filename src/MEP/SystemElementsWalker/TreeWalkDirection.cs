/*
 * Wraps a Direction value and maps it to the values used when creating a system and reading its
 * flow. Supply maps to SystemGlobalParameters.supplyDirection, an outgoing flow Out and an
 * incoming flow In. Every other value, Return and Bidirectional alike, gets returnDirection and
 * the reversed flow types.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.InsertElements;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.MEP.SystemElementsWalker
{
    public class TreeWalkDirection
    {
        public enum Direction
        {
            Supply,
            Return,
            Bidirectional
        }

        Direction direction;
        public Direction WalkDirection { get { return direction; } }

        public TreeWalkDirection(Direction direction)
        {
            this.direction = direction;
        }

        /// <summary>
        /// Get svstem direction for create svstem
        /// </summary>
        /// <returns></returns>
        public string GetDirection()
        {
            // Bidirectional falls into the else branch and is treated exactly like Return.
            if (direction == Direction.Supply) return SystemGlobalParameters.supplyDirection;
            else return SystemGlobalParameters.returnDirection;
        }

        /// <summary>
        /// Get flow direction depending on svstem direction
        /// </summary>
        /// <returns></returns>
        public FlowDirectionType GetFlowOut()
        {
            // For any one direction, GetFlowOut and GetFlowIn return opposite values.
            if (direction == Direction.Supply) return FlowDirectionType.Out;
            else return FlowDirectionType.In;
        }

        /// <summary>
        /// Get flow direction depending on system direction
        /// </summary>
        /// <returns></returns>
        public FlowDirectionType GetFlowIn()
        {
            if (direction == Direction.Supply) return FlowDirectionType.In;
            else return FlowDirectionType.Out;
        }
    }
}
