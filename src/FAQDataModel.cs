// The game's FAQ entry: a question and its answer, as FAQTableView lists them.
using System;

[Serializable]
public class FAQDataModel
{
    public string question;
    public string answer;
}
