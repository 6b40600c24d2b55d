using Rendario.Applications.Perseus.Project;
using System;
using Maps.Plugins.Interfaces.Services;
using ILayer = Maps.Plugins.Interfaces.ILayer;
using ILayerGroup = Maps.Plugins.Interfaces.ILayerGroup;

namespace Maps.Plugins.Adapters
{
    /// <summary>
    /// Exposes the application's project to plugins. Every property reads straight through to the
    /// wrapped project.
    /// </summary>
    class ProjectAdapter : IProject
    {
        #region Private Properties

        private PerseusProject PerseusProject { get; set; }

        #endregion Private Properties

        #region Construction

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="perseusProject">The Perseus application's project instance</param>
        public ProjectAdapter(PerseusProject perseusProject)
        {
            this.PerseusProject = perseusProject;
        }

        #endregion Construction

        #region IProject Members

        /// <summary>
        /// Gets the display name of the project
        /// </summary>
        public string DisplayName
        {
            get { return PerseusProject.DisplayName; }
        }

        /// <summary>
        /// Gets the unique identifier of the project
        /// </summary>
        public Guid Guid
        {
            get { return PerseusProject.Guid; }
        }

        public string Description => PerseusProject.Description;

        public string FileSystemLocation => PerseusProject.FileSystemLocation;

        /// <summary>
        /// Adjust the name of the newLayer so that its name is unique with respect to its siblings under targetGroup
        /// </summary>
        /// <param name="targetGroup">The group where the new layer will be placed</param>
        /// <param name="newLayer">The new layer being added</param>
        public void AssignUniqueLayerName(ILayerGroup targetGroup, ILayer newLayer)
        {
            // Maps both plugin adapters back to project layers first. An adapter not known to the
            // directory maps to null, and the group cast also yields null when the layer is not a
            // group.
            PerseusProject.AssignUniqueLayerName(Adapters.GetLayerForAdapter(targetGroup) as Rendario.Applications.Perseus.Project.ILayerGroup, Adapters.GetLayerForAdapter(newLayer), true);
        }

        #endregion
    }
}
