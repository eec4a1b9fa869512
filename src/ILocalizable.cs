// A component whose texts or images follow the language: LocalizationManager refreshes each
// subscriber when the language changes.
public interface ILocalizable
{
	void Refresh ();
}
