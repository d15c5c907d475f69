/*
 * Adds, updates, deletes and compares information points attached to the nodes of a document's
 * network. Edit uses the world's last issued id to tell new points from existing ones. New points
 * are created through their node, while existing ones get their fields copied onto the stored
 * instance. Batch deletion finds each point's node by id among the network's nodes and stops at
 * the first point that node refuses to remove.
 */
using System.Collections.Generic;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;



namespace LanvoLor.BusinessLogic.Network
{
    /// <summary>
    /// Information Point action
    /// </summary>
    public class InformationPointAction : IAction<InformationPoint>
    {
        public InformationPointAction(GlDocument glDocument) : base(glDocument)
        {
        }

        #region IAction Members

        public override bool Edit(InformationPoint newInformationPoint)
        {
            return Edit(newInformationPoint, (Node)newInformationPoint.Parent);
        }

        public bool Edit(InformationPoint newInformationPoint, Node parentNode)
        {
            // An id above the world's last issued id for InformationPoint marks a point not yet
            // stored; anything else is treated as an edit of an existing point. parentNode is
            // dereferenced on both paths; the single-argument overload passes the point's own
            // Parent as the node.
            if (newInformationPoint.Id > _glDocument.World.GetLastId(typeof(InformationPoint).Name))
            {
                // A node attached to a world builds a fresh point from only the time and
                // description, so newInformationPoint itself is not stored. A node with no world
                // adds the given instance as it is.
                if (parentNode.World != null)
                    parentNode.CreateInformationPoint(newInformationPoint.Time, newInformationPoint.Description);
                else
                    parentNode.AddInformationPoint(newInformationPoint);

            }
            else
            {

                // If no stored point has the matching id, nothing changes and true is still
                // returned.
                foreach (InformationPoint informationPoint in parentNode.InformationPoints)
                {
                    if (informationPoint.Id == newInformationPoint.Id)
                    {
                        Copy(newInformationPoint, informationPoint);
                        break;
                    }

                }
            }

            return true;
        }

        public override object Delete(IEnumerable<InformationPoint> informationPoints)
        {
            return Delete(informationPoints, null);
        }

        /// <summary>
        /// The parent argument is ignored; each point's own Parent decides which node it is removed
        /// from. The result is one of three values: the first point that could not be removed
        /// (points handled before it are not put back and ConfirmChanges is not called), false if
        /// confirming fails, or null on success.
        /// </summary>
        public override object Delete(IEnumerable<InformationPoint> informationPoints, object parent)
        {
            foreach (InformationPoint informationPoint in informationPoints)
            {
                foreach (Node node in _glDocument.Network.Nodes)
                {
                    // The match is by id rather than by reference, so Parent only needs to carry
                    // the right id. A point whose node id is not in the network is skipped without
                    // any error.
                    if (node.Id == ((Node)informationPoint.Parent).Id)
                    {
                        if (!node.RemoveInformationPoint(informationPoint))
                        {
                            object deleteNotPossibleReturnObject = informationPoint;
                            return deleteNotPossibleReturnObject;
                        }
                        break;
                    }
                }

            }

            if (!ConfirmChanges(true))
                return false;

            return null;
        }

        /// <summary>
        /// Unlike the batch overload, this confirms the world's changes even when removal fails. It
        /// returns only whether the node removed the point.
        /// </summary>
        public bool Delete(InformationPoint informationPoint, Node parentNode)
        {
            bool deleted = parentNode.RemoveInformationPoint(informationPoint);
            _glDocument.World.ConfirmChanges();

            return deleted;
        }

        public override bool Equal(InformationPoint informationPoint1, InformationPoint informationPoint2)
        {
            // Hour and Min are not compared, although the in-place Copy transfers them.
            if (informationPoint1.Id == informationPoint2.Id && informationPoint1.Description == informationPoint2.Description && informationPoint1.Time == informationPoint2.Time)
                return true;

            return false;
        }

        public override InformationPoint Copy(InformationPoint informationPoint)
        {
            // The new object keeps the id and is flagged IsCopy; Hour and Min are not set here.
            var ip = new InformationPoint(informationPoint.Id) { Description = informationPoint.Description, Time = informationPoint.Time, IsCopy = true };

            return ip;
        }

        /// <summary>
        /// Only the displayed values change on the target; its Id is left as it was.
        /// </summary>
        public override void Copy(InformationPoint informationPointOriginal, InformationPoint informationPointToUpdate)
        {
            informationPointToUpdate.Description = informationPointOriginal.Description;
            informationPointToUpdate.Time = informationPointOriginal.Time;
            informationPointToUpdate.Hour = informationPointOriginal.Hour;
            informationPointToUpdate.Min = informationPointOriginal.Min;
        }

        public override bool IsUsed(InformationPoint informationPoint)
        {
            // Returns false for every point.
            return false;
        }

        #endregion

    }
}
