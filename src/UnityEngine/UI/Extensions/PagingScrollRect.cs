/*
 * Turns a horizontal ScrollRect into snapping pages. Start lays the content's children one screen
 * width apart, records the content position for each page and wires the optional next and previous
 * buttons. On release, a short swipe that travels far enough moves one page from where the drag
 * began; any other drag snaps to the nearest recorded page. Update animates the content toward
 * _lerp_target and keeps the pagination toggles on the current page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	[RequireComponent(typeof(ScrollRect))]
	[AddComponentMenu("UI/Extensions/Paging Scroll Rect")]
	public class PagingScrollRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		RectTransform _screensContainer;
		int _screens = 1;
		int _startingScreen = 1;
		bool _fastSwipeTimer = false;
		int _fastSwipeCounter = 0;
		/// <summary>
		/// Counted in frames, not time: at 60 fps, 30 frames is half a second.
		/// </summary>
		int _fastSwipeTarget = 30;
		/// <summary>
		/// While true, the next OnDrag re-captures the drag start.
		/// </summary>
		bool _startDrag = true;
		Vector3 _startPosition = new Vector3 ();
		List<Vector3> _positions;
		ScrollRect _scroll_rect;
		Vector3 _lerp_target;
		bool _lerp;

		int _containerSize;

		[Tooltip("The gameobject that contains toggles which suggest pagination. (optional)")]
		public GameObject Pagination;
		[Tooltip("Button to go to the next page. (optional)")]
		public GameObject NextButton;
		[Tooltip("Button to go to the previous page. (optional)")]
		public GameObject PrevButton;

		/// <summary>
		/// The page index captured at drag start; the command methods step from it instead of the
		/// live position.
		/// </summary>
		private int _currentScreen;

		public bool UseFastSwipe = true;
		/// <summary>
		/// Measured in content localPosition units along x.
		/// </summary>
		public int FastSwipeThreshold = 100;
		private bool fastSwipe = false;



		void Start()
		{
			_scroll_rect = gameObject.GetComponent<ScrollRect>();
			_screensContainer = _scroll_rect.content;
			DistributePages();
			_screens = _screensContainer.childCount;

			_lerp = false;

			_positions = new List<Vector3> ();
			if (_screens > 0) {
				for (int i = 0; i < _screens; ++i) {
					// Setting the normalized position moves the content, so localPosition yields
					// each page's resting spot; with 3 screens the samples are taken at 0, 0.5 and
					// 1.
					_scroll_rect.horizontalNormalizedPosition = (float)i / (float)(_screens - 1);
					_positions.Add (_screensContainer.localPosition);
				}
			}
			// A _startingScreen of 1 maps to normalized 0, the first page.
			_scroll_rect.horizontalNormalizedPosition = (float)(_startingScreen - 1) / (float)(_screens - 1);

			// Equals the last child's x, (screens − 1) × Screen.width, as set by DistributePages.
			_containerSize = (int)_screensContainer.gameObject.GetComponent<RectTransform>().offsetMax.x;
			ChangeBulletsInfo(CurrentScreen());

			if (NextButton)
			{
				NextButton.GetComponent<Button>().onClick.AddListener(() => { NextScreen(); });
			}

			if (PrevButton)
			{
				PrevButton.GetComponent<Button>().onClick.AddListener(() => { PreviousScreen(); });
			}


		}

		void Update()
		{
			if (_lerp) {
				// Covers 15 × deltaTime of the remaining gap each frame, about a quarter at 60
				// fps. Within 1 unit it snaps and stops, and within 10 units the toggles follow
				// CurrentScreen.
				_screensContainer.localPosition = Vector3.Lerp(_screensContainer.localPosition, _lerp_target, 15 * Time.deltaTime);
				if (Vector3.Distance (_screensContainer.localPosition, _lerp_target) < 1) {
					_screensContainer.localPosition = _lerp_target;
					_lerp = false;
				}
                if (Vector3.Distance(_screensContainer.localPosition, _lerp_target) < 10)
                {
					ChangeBulletsInfo(CurrentScreen());
				}
			}

			if (_fastSwipeTimer) {
				// Counts frames since the drag began, for the fast-swipe test.
				_fastSwipeCounter++;
			}
		}

		public void NextScreen()
		{
			// Steps from the page derived from the current layout.
			if (CurrentScreen() < _screens - 1)
			{
				_lerp = true;
				_lerp_target = _positions[CurrentScreen() + 1];
                ChangeBulletsInfo(CurrentScreen() + 1);
			}

		}

		public void PreviousScreen()
		{
			if (CurrentScreen() > 0)
			{
				_lerp = true;
				_lerp_target = _positions[CurrentScreen() - 1];
				ChangeBulletsInfo(CurrentScreen() - 1);
            }
		}

		void NextScreenCommand()
		{
			// Steps from the page where the drag began, not from where the content is now.
			if (_currentScreen < _screens - 1)
			{
				_lerp = true;
				_lerp_target = _positions[_currentScreen + 1];
				ChangeBulletsInfo(_currentScreen + 1);
			}
		}

		void PrevScreenCommand()
		{
			if (_currentScreen > 0)
			{
				_lerp = true;
				_lerp_target = _positions[_currentScreen - 1];
				ChangeBulletsInfo(_currentScreen - 1);
            }
        }

		Vector3 FindClosestFrom(Vector3 start, List<Vector3> positions)
		{
			Vector3 closest = Vector3.zero;
			float distance = Mathf.Infinity;
			// Scans _positions; on a tie the first position wins, and an empty list returns
			// Vector3.zero.
			foreach (Vector3 position in _positions) {
				if (Vector3.Distance (start, position) < distance) {
					distance = Vector3.Distance (start, position);
					closest = position;
				}
			}
			return closest;
		}

		public int CurrentScreen()
		{
			// With 3 pages 1080 wide, containerSize is 2160. At offsetMin.x −1080 this gives
			// 1080/2160 × 3 = 1.5, or page 1. At −2160 the clamp gives 2159, or 2.998 and page 2.
			// At 0 the clamp gives 1, or page 0.
			float absPoz = Math.Abs(_screensContainer.gameObject.GetComponent<RectTransform>().offsetMin.x);
			absPoz = Mathf.Clamp(absPoz, 1, _containerSize - 1);
			float calc = ((absPoz / _containerSize) * _screens);
			return (int)(calc);
		}

		private void ChangeBulletsInfo(int currentScreen)
		{
			if (Pagination)
			{
				for (int i = 0; i < Pagination.transform.childCount; i++)
				{
					// Each Pagination child must carry a Toggle; only index currentScreen is left
					// on.
					Pagination.transform.GetChild(i).GetComponent<Toggle>().isOn = (currentScreen == i) ? true : false;
				}
			}

		}

		private void DistributePages()
		{
			int offset = 0;
			int width = Screen.width;
			int containerSize = 0;
			int calc = 0;

			for (int i = 0; i < _screensContainer.transform.childCount; i++)
			{
				RectTransform child = _screensContainer.transform.GetChild(i).gameObject.GetComponent<RectTransform>();

				// offset is 0, so child i sits at i × Screen.width (0, 1080, 2160 on a 1080-wide
				// screen), and each child takes this object's sizeDelta.
				calc = offset + (i * width);

				child.anchoredPosition = new Vector2((float)calc, 0f);
				child.sizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x, gameObject.GetComponent<RectTransform>().sizeDelta.y);
			}

			// The content is extended to the last child's x, which CurrentScreen uses as its full
			// range.
			containerSize = calc + (offset * -1);
			_screensContainer.GetComponent<RectTransform>().offsetMax = new Vector2((float)containerSize, 0f);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			_startPosition = _screensContainer.localPosition;
			_fastSwipeCounter = 0;
			_fastSwipeTimer = true;
			_currentScreen = CurrentScreen();
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			_startDrag = true;

			if (_scroll_rect.horizontal) {
				if (UseFastSwipe) {
					fastSwipe = false;
					_fastSwipeTimer = false;
					if (_fastSwipeCounter <= _fastSwipeTarget) {
						// A swipe is fast when it ends within _fastSwipeTarget frames and has
						// moved more than FastSwipeThreshold.
						if (Math.Abs (_startPosition.x - _screensContainer.localPosition.x) > FastSwipeThreshold) {
							fastSwipe = true;
						}
					}
					if (fastSwipe) {
						// The content moving left (x decreased) means advancing to the next page.
						if (_startPosition.x - _screensContainer.localPosition.x > 0) {
							NextScreenCommand ();
						} else {
							PrevScreenCommand ();
						}
					} else {
						_lerp = true;
						_lerp_target = FindClosestFrom (_screensContainer.localPosition, _positions);
					}
				} else {
					_lerp = true;
					_lerp_target = FindClosestFrom (_screensContainer.localPosition, _positions);
				}
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			// Dragging cancels any running snap, so the finger controls the content.
			_lerp = false;

			// The first OnDrag after each release re-runs OnBeginDrag, recapturing the start
			// position and restarting the frame counter.
			if (_startDrag)
			{
				OnBeginDrag(eventData);
				_startDrag = false;
			}
		}

	} // End of Class
}
