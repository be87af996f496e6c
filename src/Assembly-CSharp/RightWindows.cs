/*
 * OnRightWindowOpened closes the calendar panel and hides the bulletin board message list if
 * either is showing.
 */
using UnityEngine;


public class RightWindows : MonoBehaviour 
{
	[SerializeField]
	private CalendarGUI		calendarGUI			= null;

	[SerializeField]
	private BulletinBoard	bulletinBoard		= null;

	public void OnRightWindowOpened()
	{
		if(calendarGUI.IsOpen)
		{
			calendarGUI.ClosePanel();
		}

		if(bulletinBoard.IsMessageListOpen)
		{
			bulletinBoard.ShowMessageList(false);
		}
	}
}
