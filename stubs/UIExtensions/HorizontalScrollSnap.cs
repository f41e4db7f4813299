// Stand-in for the Unity UI Extensions plug-in's HorizontalScrollSnap: the pages are the children of
// the content transform; moving to another page (at once, no scrolling) raises
// OnSelectionPageChangedEvent with the new page index.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
	public class HorizontalScrollSnap : MonoBehaviour
	{
		[Serializable]
		public class SelectionPageChangedEvent : UnityEvent<int>
		{
		}

		public int StartingScreen;
		public RectTransform content;
		public GameObject NextButton;
		public GameObject PrevButton;

		[SerializeField] private SelectionPageChangedEvent m_OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
		private int currentPage;

		public SelectionPageChangedEvent OnSelectionPageChangedEvent
		{
			get { return m_OnSelectionPageChangedEvent; }
			set { m_OnSelectionPageChangedEvent = value; }
		}

		public int CurrentPage { get { return currentPage; } }

		private Transform Pages
		{
			get
			{
				if( content != null )
					return content;
				return transform.childCount > 0 ? transform.GetChild( 0 ) : null;
			}
		}

		private int PageCount { get { Transform pages = Pages; return pages != null ? pages.childCount : 0; } }

		private void Start()
		{
			currentPage = Mathf.Clamp( StartingScreen, 0, Mathf.Max( PageCount - 1, 0 ) );

			if( NextButton != null && NextButton.GetComponent<Button>() != null )
				NextButton.GetComponent<Button>().onClick.AddListener( NextScreen );
			if( PrevButton != null && PrevButton.GetComponent<Button>() != null )
				PrevButton.GetComponent<Button>().onClick.AddListener( PreviousScreen );
		}

		public void GoToScreen( int screenIndex )
		{
			if( screenIndex < 0 || screenIndex >= PageCount || screenIndex == currentPage )
				return;

			currentPage = screenIndex;
			m_OnSelectionPageChangedEvent.Invoke( currentPage );
		}

		public void NextScreen()
		{
			GoToScreen( currentPage + 1 );
		}

		public void PreviousScreen()
		{
			GoToScreen( currentPage - 1 );
		}
	}
}
