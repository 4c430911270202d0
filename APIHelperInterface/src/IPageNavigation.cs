/*
 * Navigation contract that addresses pages by string name and reports the current page as both a
 * Type and a label.
 */
namespace APIHelperInterface
{
	public interface IPageNavigation
	{
		void GoBack();

		void GoForward();

		bool Navigate(string sourcePage);

		bool Navigate(string sourcePage, object parameter);

		void Unsnap();

		void ShowSettingsPane();

		System.Type CurrentSourcePageType { get; }

		object Frame { get; }

		string CurrentSourcePageLabel { get; }
	}
}
