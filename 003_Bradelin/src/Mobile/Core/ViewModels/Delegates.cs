/*
 * Event signatures for invalidated commands and changed models.
 */
using System;

namespace Bradelin.Mobile.Core.ViewModels
{
    public delegate void CommandsInvalidatedEventHandler(object sender, EventArgs e);
    public delegate void ModelChangedEventHandler(object sender, EventArgs e);
}
