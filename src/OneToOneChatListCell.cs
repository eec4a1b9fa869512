/*
 * Shows one chat list entry: OnLoad keeps the given data model and copies its user name, last
 * message and time into the three Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneToOneChatListCell : MonoBehaviour
{

    public Image proficPic;
    public Text userName;
    public Text lastMsg;
    public Text time;

    public ChatListDataModel dataModel;

    public void OnLoad(ChatListDataModel item, int index)
    {
        this.dataModel = item;

        SetView();
    }


    public void SetView()
    {
        userName.text = dataModel.userName;
        lastMsg.text = dataModel.lastMsg;
        time.text = dataModel.time;
    }

}
