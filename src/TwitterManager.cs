/// <summary>
/// Twitter for the social networking manager: the game offers no Twitter login (SignUpScreen shows a
/// coming-soon alert), so nothing is asked of it.
/// </summary>
public class TwitterManager
{
}
