/*
 * Runs a news ticker with two Text objects that take turns. One slides in from the right while the
 * other slides out to the left; a text wider than the screen is then scrolled to its end, and the
 * next headline is loaded into the text that just left. Initialize fills the rotating list of tips
 * and news and starts the PlayNews chain. ShowEventNews queues one-off lines that come before the
 * random rotation. Each PlayNews run starts the next one with the two texts swapped and stores its
 * handle in newsPlayer, so Initialize can stop whichever run is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class NewsFeed : MonoBehaviour
{
    public static NewsFeed instance = null;

    [SerializeField]
    private Fatirus fatirus;
    [SerializeField]
    private Text currNews;
    [SerializeField]
    private Text nextNews;

    private List<string> generalNewsList = new List<string>();
    private List<string> eventNewsList = new List<string>();
    private Coroutine newsPlayer;

    private float screenWidth;
    private float scrollSpeed = 200.0f;
    private float padding = 20.0f;
    private int currentNewsIndex;

    /// <summary>
    /// Starts with an empty handler, so invoking it needs no null check; Initialize fires it after
    /// the ticker starts.
    /// </summary>
    public event UnityAction OnInitialized = new UnityAction(() => { });

    private void Awake()
    {
        instance = this;
        screenWidth = GetComponent<RectTransform>().rect.size.x;
        // currNews starts on screen at the left padding and nextNews waits just past the right
        // edge, the layout that the first PlayNews slide expects.
        currNews.rectTransform.anchoredPosition = new Vector2(padding, 0);
        nextNews.rectTransform.anchoredPosition = new Vector2(screenWidth + padding, 0);
    }

    public void Initialize()
    {
        generalNewsList.Clear();
        eventNewsList.Clear();

        generalNewsList.Add("[Tip] 진화해서 얻는 카라멜은 버프 효과를 가지고 있습니다. 카라멜 하나 당 모든 효율을 10% 증가시켜줍니다.");
        generalNewsList.Add("[Tip] 카라멜 버프는 획득한 카라멜 수를 기준으로 하므로 이미 획득한 카라멜을 사용하여도 카라멜 버프는 유지됩니다.");
        generalNewsList.Add("[Tip] 햄버거도 업그레이드하면 치킨보다 효과가 좋을 수 있습니다.");
        generalNewsList.Add("[Tip] 피버타임은 연구를 통해 지속시간과 효과를 증가시킬 수 있습니다.");
        generalNewsList.Add("[Tip] 업그레이드 창을 아래로 내리면 더 넓은 화면을 탭할 수 있습니다.");
        generalNewsList.Add("[Tip] 힘에 부칠때는 진화가 상쾌한 활력소가 됩니다.");
        generalNewsList.Add("[Tip] 보유 칼로리가 숨겨진 시설 가격의 70%를 넘기면 해당 시설이 표시됩니다.");
        generalNewsList.Add("[Tip] 터치는 동시에 다섯 개도 인식합니다. 손 발 다 사용해서 취향대로 두드려봅시다.");
        generalNewsList.Add("[Tip] 시설 업그레이드는 시설개수 10, 25, 50, 100, 150, 200, ...에 등장합니다. 업그레이드는 무조건 하세요!");
        generalNewsList.Add("[뉴스] 18일 밤에 나타난 밝은 섬광의 정체는?");
        generalNewsList.Add("[뉴스] 농장주 A, \"섬광은 단순한 번개같은 자연 현상이 아니라 어떤 물체에서 쏟아져 나오는 빛이었다.\"");
        generalNewsList.Add("[뉴스] UFO 목격했다는 증언 잇따라");
        generalNewsList.Add("[뉴스] UFO 출현 루머, 사실 무근으로 판명");
        generalNewsList.Add("[뉴스] UFO 전문가 협회, \"그 섬광은 절대 UFO일리 없다.\" 일축");
        generalNewsList.Add("[뉴스] UFO 전문가들, \"최근의 UFO 출몰 소동은 이전의 루머들과 다를바 없어...\"");
        generalNewsList.Add("[속보] 스파르타 체육관 회원들, \"우리는 외계인과 접촉했고, 싸워 이겼다.\"");
        generalNewsList.Add("[속보] 외계인과 더불어 살아가고픈 사람들의 모임, \"모 체육관 회원들의 폭력성이 우주 전쟁을 부를 수 있다.\" 강력한 경고");

        // The random first headline goes into nextNews because the first run slides nextNews in
        // and currNews out.
        currentNewsIndex = UnityEngine.Random.Range(0, generalNewsList.Count);
        nextNews.text = generalNewsList[currentNewsIndex];
        // Stopping the old chain first keeps a repeated Initialize from driving the same texts
        // with two tickers.
        if(newsPlayer != null)
            StopCoroutine(newsPlayer);
        newsPlayer = StartCoroutine(PlayNews(currNews, nextNews));
        OnInitialized();
    }

    private IEnumerator PlayNews(Text previousNews, Text currentNews)
    {
        float previousNewsTargetPosX = previousNews.rectTransform.anchoredPosition.x - screenWidth;

        while(true)
        {
            // Both texts move at four times scrollSpeed (800 px/s). With screenWidth 1080 and
            // padding 20, the previous text goes from 20 to -1060 and the current one from 1100 to
            // 20, each covering 1080 px in about 1.35 s.
            previousNews.rectTransform.anchoredPosition = Vector2.MoveTowards(new Vector2(previousNews.rectTransform.anchoredPosition.x, 0), new Vector2(previousNewsTargetPosX, 0), Time.deltaTime * scrollSpeed * 4);
            currentNews.rectTransform.anchoredPosition = Vector2.MoveTowards(new Vector2(currentNews.rectTransform.anchoredPosition.x, 0), new Vector2(padding, 0), Time.deltaTime * scrollSpeed * 4);

            // Once off screen, the outgoing text is parked past the right edge, ready to be the
            // incoming text of the next run.
            if(previousNews.rectTransform.anchoredPosition.x <= previousNewsTargetPosX)
            {
                previousNews.rectTransform.anchoredPosition = new Vector2(screenWidth + padding, 0);
                break;
            }

            yield return null;
        }

        float currentNewsWidth = currentNews.rectTransform.sizeDelta.x;
        // sizeDelta.x is taken as the text width. A wider text pauses 3 s, scrolls at scrollSpeed
        // until its right end stops three paddings short of the edge, then pauses 2 s. For
        // example, width 1500 gives a target of 1080 - 1500 - 60 = -480, which is 500 px from 20
        // and takes 2.5 s. Narrower texts just hold for 5 s.
        if(currentNewsWidth > screenWidth)
        {
            float targetPosX = screenWidth - currentNewsWidth - padding * 3;

            yield return new WaitForSeconds(3.0f);

            while(true)
            {
                currentNews.rectTransform.anchoredPosition = Vector2.MoveTowards(new Vector2(currentNews.rectTransform.anchoredPosition.x, 0), new Vector2(targetPosX, 0), Time.deltaTime * scrollSpeed);

                if(currentNews.rectTransform.anchoredPosition.x <= targetPosX)
                {
                    yield return new WaitForSeconds(2.0f);
                    break;
                }

                yield return null;
            }
        }
        else
        {
            yield return new WaitForSeconds(5.0f);
        }

        // Queued event news is shown oldest first and removed once used; currentNewsIndex stays as
        // it was.
        if(eventNewsList.Count > 0)
        {
            previousNews.text = eventNewsList[0];
            eventNewsList.RemoveAt(0);
        }
        else
        {
            int newsIndex = currentNewsIndex;
            // Draws again until the index differs from the one just shown; with a single entry the
            // loop is skipped and that entry repeats.
            while(newsIndex == currentNewsIndex && generalNewsList.Count > 1)
            {
                newsIndex = UnityEngine.Random.Range(0, generalNewsList.Count);
            }
            currentNewsIndex = newsIndex;

            previousNews.text = generalNewsList[currentNewsIndex];
        }

        // Swapping the arguments makes the text just filled the incoming one; the chain continues
        // by starting a fresh run instead of looping.
        newsPlayer = StartCoroutine(PlayNews(currentNews, previousNews));
    }

    /// <summary>
    /// The text is shown once from the queue. With addToGeneral it also joins the random rotation
    /// and can recur until Initialize clears the lists.
    /// </summary>
    public void ShowEventNews(string newsText, bool addToGeneral = true)
    {
        eventNewsList.Add(newsText);
        if(addToGeneral)
            generalNewsList.Add(newsText);
    }
}
