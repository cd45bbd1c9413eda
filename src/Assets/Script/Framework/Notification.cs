// What NotificationCenter hands to the observers of a notification.
public class Notification
{
    public string name;
    public object sender;

    public Notification(string name, object sender)
    {
        this.name = name;
        this.sender = sender;
    }
}
