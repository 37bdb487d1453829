/// <summary>
/// Holds a trait's ID, name and description, plus the dialogue lines for its introduction, a wrong
/// approval, a wrong decline and a dismissal. All of them are set once in the constructor and are
/// read-only from outside.
/// </summary>
public class Trait
{
	public Trait(string id, string name, string description, string introText,
		string wrongApproveText, string wrongDeclineText, string dismissalText)
	{
		ID = id;
		Name = name;
		Description = description;
		IntroText = introText;
		WrongApproveText = wrongApproveText;
		WrongDeclineText = wrongDeclineText;
		DismissalText = dismissalText;
	}
	
	public string ID { get; private set; }
	public string Name { get; private set; }
	
	public string Description { get; private set; }
	public string IntroText { get; private set; }
	public string WrongApproveText { get; private set; }
	public string WrongDeclineText { get; private set; }
	public string DismissalText { get; private set; }
}
