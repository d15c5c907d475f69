using LanvoLor.Domain;
using LanvoLor.Domain.Network;

namespace LanvoLor.BusinessLogic.Network
{
    /// <summary>
    /// Line path action: copies a line path and stores an edited one in its line.
    /// </summary>
    public class LinePathAction
    {
        private readonly GlDocument _glDocument;

        public LinePathAction(GlDocument glDocument)
        {
            _glDocument = glDocument;
        }

        /// <summary>
        /// An id above the world's last issued id for LinePath marks a new line path, which the
        /// line creates (or takes as is when the line is in no world); otherwise the line path of
        /// the line with that id takes the edited path and orientation.
        /// </summary>
        public bool Edit(LinePath newLinePath, Line parentLine)
        {
            if (newLinePath.Id > _glDocument.World.GetLastId(typeof(LinePath).Name))
            {
                if (parentLine.World != null)
                    parentLine.CreateLinePath(newLinePath.Path, newLinePath.Orientation);
                else
                    parentLine.AddLinePath(newLinePath);
            }
            else
            {
                foreach (LinePath linePath in parentLine.LinePathList)
                {
                    if (linePath.Id == newLinePath.Id)
                    {
                        linePath.Path = newLinePath.Path;
                        linePath.Orientation = newLinePath.Orientation;
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The copy keeps the id and is flagged IsCopy, so it is not a new line path for Edit.
        /// </summary>
        public LinePath Copy(LinePath linePath)
        {
            return new LinePath(linePath.Id) { Path = linePath.Path, Orientation = linePath.Orientation, IsCopy = true };
        }
    }
}
