/*
 * Base view model that wraps a model object, tracks edits, and can undo them. Assigning Model
 * stores a JSON snapshot of the new model and raises PropertyChanged for each settable view-model
 * property except IsDirty, IsBusy and IsBusyText. It then clears IsDirty. Derived setters call
 * SetModelProperty, which writes the model property of the same name through reflection and marks
 * the view model dirty. UndoCommand is enabled while dirty and restores the snapshot through
 * UpdateModel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Newtonsoft.Json;

namespace Bradelin.Mobile.Core.ViewModels
{
    [SuppressMessage("Design", "CC0045:Do not derive public classes from protected")]
    public abstract class ViewModelBase<TModel> : ViewModelBase where TModel : class
    {
        public event ModelChangedEventHandler ModelChanged;

        [DebuggerStepThrough]
        protected virtual void OnModelChanged()
        {
            ModelChanged?.Invoke(this, EventArgs.Empty);
        }


        private string _originalModel;
        private TModel _model;

        public TModel Model
        {
            [DebuggerStepThrough]
            get => _model;
            [DebuggerStepThrough]
            protected set
            {
                _model = value;
                _originalModel = JsonConvert.SerializeObject(Model);
                // GetRuntimeProperties includes inherited and non-public properties, so base-class
                // properties with setters are notified too.
                var props = GetType().GetRuntimeProperties();
                foreach (var prop in props)
                {
                    if (prop.SetMethod != null && prop.Name != nameof(IsDirty) && prop.Name != nameof(IsBusy) &&
                        prop.Name != nameof(IsBusyText))
                        OnPropertyChanged(prop.Name);
                }

                // Cleared last, so the notifications above do not leave a freshly assigned model
                // marked dirty.
                IsDirty = false;
            }
        }


        private bool _isDirty;
        public bool IsDirty
        {
            get => _isDirty;
            set
            {
                if (_isDirty != value)
                {
                    OnPropertyChanging(nameof(IsDirty));
                    _isDirty = value;
                    OnPropertyChanged(nameof(IsDirty));
                }
            }
        }

        /// <summary>
        /// For example, a setter named Name calls this with its value; the model's Name is read,
        /// compared and written. If the model has no matching property, nothing is written but the
        /// method still notifies and returns true.
        /// </summary>
        protected virtual bool SetModelProperty<T>(T value, [CallerMemberName] string propertyName = "")
        {
            var modelProps = Model.GetType().GetRuntimeProperties();

            foreach (var prop in modelProps)
            {
                if (prop.Name == propertyName)
                {
                    // The cast throws if the model property's type differs from T.
                    var oldValue = (T)prop.GetValue(_model);
                    if (EqualityComparer<T>.Default.Equals(oldValue, value))
                        return false;
                    prop.SetValue(_model, value);
                    IsDirty = true;
                }
            }

            OnPropertyChanged(propertyName);
            return true;
        }


        /// <summary>
        /// Create new model of <see cref="TModel"/> type.
        /// </summary>
        protected ViewModelBase() : this(Activator.CreateInstance<TModel>())
        {
        }

        /// <summary>
        /// Create view model with existing model.
        /// </summary>
        /// <param name="model">Model.</param>
        protected ViewModelBase(TModel model)
        {
            UpdateModel(model);
            // Registering adds the command to Commands, so each later OnPropertyChanged refreshes
            // its CanExecute state.
            UndoCommand = RegisterCommand(ExecuteUndoCommand, CanExecuteUndoCommand);
        }



        /// <summary>
        /// Update model with new model.
        /// </summary>
        /// <param name="model">Model.</param>
        public virtual void UpdateModel(TModel model)
        {
            Model = model;
            // An empty property name tells bindings that all properties changed.
            OnPropertyChanged("");
        }

        [JsonIgnore]
        public ICommand UndoCommand { get; private set; }
        protected virtual bool CanExecuteUndoCommand()
        {
            return  IsDirty && !string.IsNullOrEmpty(_originalModel);
        }

        protected virtual void ExecuteUndoCommand()
        {
            // Deserializing yields a new instance, not the original object. UpdateModel then takes
            // a fresh snapshot and clears IsDirty.
            var originalModel = JsonConvert.DeserializeObject<TModel>(_originalModel);
            UpdateModel(originalModel);
        }
    }
}
