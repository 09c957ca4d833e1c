/*
 * Carries the name of the last active tag controller into the target, converting implicitly from
 * the source form.
 */
using ManicTime.Client.Win.Migrator.Commands.Migrate.Source.ActiveTag;

namespace ManicTime.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    /// <summary>
    /// Names the tag controller that was last active.
    /// </summary>
    public class LastActiveTagController
    {
        public LastActiveTagController(string controllerName)
        {
            ControllerName = controllerName;
        }

        public string ControllerName { get; }

        /// <summary>
        /// A null source converts to null, so a missing value stays missing instead of throwing.
        /// </summary>
        public static implicit operator LastActiveTagController(SourceLastActiveTagController source)
        {
            return source == null ? null : new LastActiveTagController(source.ControllerName);
        }
    }
}
