/*
 * Holds one stored template: the device it targets (Control and Engine), revision and version
 * numbers, name, timestamps, status flags and menu values. LiteDB builds instances through the
 * private parameterless constructor, while code uses the guarded constructors. Instances order by
 * LastChanged and clone by constructing a copy and then running CopyFrom on it.
 */
using System;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Data;
using Torvitec.BlueControl.Core.ToBeMovedToAppCore;
using Torvitec.App.Core.Calendar;
using Torvitec.Core;
using LiteDB;

namespace Torvitec.BlueControl.Core.Templating
{
    public class TemplateConfiguration : IComparable<TemplateConfiguration>, ICloneable<TemplateConfiguration>, System.ICloneable
    {
        /// <summary>
        /// Use by LiteDB for JSON ser/des
        /// </summary>
        private TemplateConfiguration()
        { }

        public TemplateConfiguration(Control control, Engine engine, uint revision, uint version, string name, IMenuValuesSnapshot menuValues)
            : this(control, engine, revision, version, menuValues)
        {
            Guard.NotNull(name, nameof(name));

            TemplateName = name;
        }

        /// <summary>
        /// Shared by the public constructors and Clone; Control, Engine and menu values must be
        /// non-null, while the name and timestamps are left unset.
        /// </summary>
        private TemplateConfiguration(Control control, Engine engine, uint revision, uint version, IMenuValuesSnapshot menuValues)
        {
            Guard.NotNull(control, nameof(control));
            Guard.NotNull(engine, nameof(engine));
            Guard.NotNull(menuValues, nameof(menuValues));

            Control = control;
            Engine = engine;
            Revision = revision;
            Version = version;

            MenuValues = menuValues;
        }

        /// <summary>
        /// Starts a new template for a menu concept with an empty value snapshot; revision and
        /// version both take the concept's Version. Created is set before the name, so the default
        /// name shows the same timestamp.
        /// </summary>
        public TemplateConfiguration(MenuConcept model) : this(model.Control, model.Engine, model.Version, model.Version, new MenuValuesSnapshot())
        {
            Created = DateTimeReference.Now;
            TemplateName = DefaultName.ForMenuConcept(model, Created);
        }

        public ObjectId Id { get; set; }

        public Engine Engine { get; set; }

        public Control Control { get; set; }

        public string TemplateName { get; set; }

        public uint Revision { get; set; }

        public uint Version { get; set; }

        public DateTimeOffset LastChanged { get; set; }
        public DateTimeOffset Created { get; set; }

        public bool IsConfigurationCompleted { get; set; }

        public bool IsNewTemplate { get; set; }

        public IMenuValuesSnapshot MenuValues { get; set; }

        /// <summary>
        /// Orders by last change, earliest first; other must be non-null, since its LastChanged is
        /// read directly.
        /// </summary>
        public int CompareTo(TemplateConfiguration other)
        {
            return LastChanged.CompareTo(other.LastChanged);
        }

        /// <summary>
        /// Copies the Id and all data fields except IsNewTemplate, which keeps the target's value;
        /// MenuValues is assigned as the same object, not duplicated.
        /// </summary>
        public void CopyFrom(TemplateConfiguration configuration)
        {
            Guard.NotNull(configuration, nameof(configuration));

            Id = configuration.Id;
            Engine = configuration.Engine;
            Control = configuration.Control;
            TemplateName = configuration.TemplateName;
            Revision = configuration.Revision;
            Version = configuration.Version;
            LastChanged = configuration.LastChanged;
            Created = configuration.Created;
            IsConfigurationCompleted = configuration.IsConfigurationCompleted;

            MenuValues = configuration.MenuValues;
        }

        public TemplateConfiguration Clone()
        {
            // The constructor's null checks apply, so cloning fails if Control, Engine or
            // MenuValues is null; the clone's IsNewTemplate starts false because CopyFrom skips
            // it.
            var configurationClone = new TemplateConfiguration(Control, Engine, Revision, Version, MenuValues);

            configurationClone.CopyFrom(this);

            return configurationClone;
        }

        object System.ICloneable.Clone()
        {
            return Clone();
        }
    }
}
