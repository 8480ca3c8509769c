/*
 * Specializes ParentEventArgs for Project items and forwards either the change flags alone, or the
 * flags with count, indices and projects, to the base.
 */
namespace Zentevik.Pronto.Editor {
    public class ProjectListChangeEventArgs : ParentEventArgs<Project> {
        public ProjectListChangeEventArgs(ChangeFlags changes) : base(changes) {
        }

        public ProjectListChangeEventArgs(ChangeFlags changes, int count, int[] indices, Project[] projects)
            : base(changes, count, indices, projects) {
        }
    }
}
