/*
 * Maps menu item ids to commands for an options menu. Bind registers a command or an action and
 * returns the set, so calls can be chained. Inflate adds the menu resource if one was given.
 * Handle runs the command bound to a selected item when that command can execute.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Android.Views;
using Torvitec.App.Core.Commands;
using Torvitec.Core;

namespace Torvitec.App.Android.Bindings
{
    public class MenuItemBindingSet
    {
        private readonly Dictionary<int, ICommand> _mapping = new Dictionary<int, ICommand>();
        /// <summary>
        /// -1 means no menu resource; the parameterless constructor leaves it at that value.
        /// </summary>
        private readonly int _menuResourceId = -1;

        public MenuItemBindingSet(int menuResourceId)
        {
            _menuResourceId = menuResourceId;
        }

        public MenuItemBindingSet()
        {
        }

        public MenuItemBindingSet Bind(int id, ICommand command)
        {
            command.NotNull(nameof(command));
            // Binding the same id again replaces the earlier command.
            _mapping[id] = command;
            return this;
        }

        public MenuItemBindingSet Bind(int id, Action action)
        {
            action.NotNull(nameof(action));
            // The action is wrapped in ActionCommand, so both overloads store an ICommand.
            return Bind(id, new ActionCommand(action));
        }

        public bool Handle(IMenuItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            var itemId = item.ItemId;

            // Returns false for an unbound id and for a command that cannot execute, so the caller
            // can treat the item as unhandled.
            if (!_mapping.ContainsKey(itemId))
                return false;

            var command = _mapping[itemId];

            if (command == null || !command.CanExecute(null))
                return false;

            command.Execute(null);
            return true;
        }

        public bool Inflate(MenuInflater inflater, IMenu menu)
        {
            // True is returned whether or not a resource exists; only whether inflation happens
            // differs.
            if (_menuResourceId == -1)
                return true;

            inflater.Inflate(_menuResourceId, menu);
            return true;
        }
    }
}
