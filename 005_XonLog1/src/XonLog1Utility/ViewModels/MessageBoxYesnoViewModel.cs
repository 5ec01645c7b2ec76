/*
 * Holds the text of a yes/no dialog as a reactive property that starts empty and does not
 * re-notify when set to an equal value.
 */
using Lanvalor.SS2_Win.Common;
using Reactive.Bindings;

namespace Lanvalor.SS2_Win.Utility.ViewModels
{
    public class MessageBoxYesnoViewModel : DisposableBase, ILogEnabled
    {
        public ReactiveProperty<string> DialogMessage {get; set;}
        public  MessageBoxYesnoViewModel()
        {
            DialogMessage = new ReactiveProperty<string>("",ReactivePropertyMode.DistinctUntilChanged);
        }
    }
}
