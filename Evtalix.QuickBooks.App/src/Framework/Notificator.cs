/*
 * Collects the error messages of the commands registered with it and publishes them, with clear
 * requests, as two observable streams. Both are plain subjects, so a subscriber sees only what is
 * pushed after it subscribes.
 */
using System;
using System.Reactive.Subjects;
using ReactiveUI.Xaml;

namespace Evtalix.Framework.Ui.Helpers.Command
{
    /// <summary>
    /// Turns the errors of the commands registered with it into notification texts.
    /// </summary>
    public class Notificator
    {
        private readonly Subject<string> _messages = new Subject<string>();
        private readonly Subject<bool> _cleared = new Subject<bool>();

        public virtual IObservable<string> Messages
        {
            get { return _messages; }
        }

        public virtual IObservable<bool> Cleared
        {
            get { return _cleared; }
        }

        public virtual void RegisterCommand(ReactiveCommand command)
        {
            // Each exception a registered command reports becomes one message carrying only its
            // Message text.
            command.ThrownExceptions.Subscribe(ex => _messages.OnNext(ex.Message));
        }

        public virtual void Clear()
        {
            _cleared.OnNext(true);
        }
    }
}
