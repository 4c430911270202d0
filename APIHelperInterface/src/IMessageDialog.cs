/*
 * Dialog contract with a title, content, labelled commands each bound to an action, indexes for
 * the default and cancel commands, and ShowAsync yielding a string.
 */
using System.Threading.Tasks;

namespace APIHelperInterface
{
	public interface IMessageDialog
	{
		uint CancelCommandIndex { get; set; }
		uint DefaultCommandIndex { get; set; }
		string Content { get; set; }
		string Title { get; set; }

		void AddCommand(string label, System.Action command);

		Task<string> ShowAsync();
	}
}
