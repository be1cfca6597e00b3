/*
 * Shows a scrollable results list for the active track and car, built either from local results or
 * from an online service that returns pages of 25, best to worst. The GetResultsCompleted callback
 * only queues each online page, and Update turns one queued page into rows per frame. Update also
 * requests the next page when the view nears the bottom and, when the list was opened around a
 * given result, the previous page when it nears the top. The highlighted row is scrolled into view
 * through forceScroll, which Update keeps applying until it holds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ResultsMenu : MonoBehaviour {

    [SerializeField]
    GameObject ResultItemPrefab;
    [SerializeField]
    Transform ItemPanel;
    [SerializeField]
    Color HighlightTextColor1, HighlightTextColor2;
    [SerializeField]
    GameObject LoadingResultsText, NoResultsText;
    
    /// <summary>
    /// A fetched page waiting for Update. With End true it is appended below the current rows; with
    /// false it is inserted above them.
    /// </summary>
    private class QueuedResultItem
    {
        public List<TrackResult> Results;
        public bool End;
        public QueuedResultItem(List<TrackResult> results, bool end)
        {
            Results = results;
            End = end;
        }
    }

    [SerializeField]
    bool Offline;

    [HideInInspector]
    public TrackResult HighlightedResult;

    /// <summary>
    /// In around-result mode, aroundIdMinPage and aroundIdMaxPage track the lowest and highest page
    /// loaded so far. Both are seeded from the page in the first response.
    /// </summary>
    int carId, currentPage, loadedResultsCount, aroundIdMinPage, aroundIdMaxPage;
    List<TrackResult> resultsList;
    List<QueuedResultItem> queuedResults = new List<QueuedResultItem>();
    TrackInfo track;
    TrackManager.RaceStates raceState;
    bool loadingResults, noMoreResults, highlighted, aroundIdInitialPagesSet;
    int resultsPerPage = 25;
    /// <summary>
    /// An onlineHighlightResultId of -1 means there is no result to center on. A getMode of 0 makes
    /// the next response append, and 1 makes it prepend.
    /// </summary>
    int onlineHighlightResultId = -1, getMode;
    /// <summary>
    /// The target vertical position to enforce, or -1 when none is pending.
    /// </summary>
    float forceScroll = -1f;
    bool initialGetDone;
    int totalLoadedResults, totalShownResults;

	void Start () {
        track = TrackInfoFunctions.ActiveTrack;

        if (GameStateManager.Instance.SelectedCar != null) {
            carId = GameStateManager.Instance.SelectedCar.IdToUse;
        } else {
            carId = 1;
        }

        onlineHighlightResultId = transform.parent.parent.GetComponent<ResultsMenuManager>().OnlineHighlightId;

        if (LoadingResultsText != null) {
            LoadingResultsText.SetActive(true);
        }

        // Offline mode lists local results at once. With a highlight id, the online list starts at
        // the page that holds that result; otherwise it starts at page 0. Online lists get a pivot
        // at the top edge.
        if (Offline) {
            showLocalResults();
        } else if (onlineHighlightResultId >= 0) {
            getResultsByResult(onlineHighlightResultId);
            ItemPanel.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
        } else {
            getResults(currentPage);
            ItemPanel.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
        }
	}
	
	void Update () {
        if (totalShownResults > 0) {
            float scrollPosition = GetComponent<ScrollRect>().verticalNormalizedPosition;
            // Once rows are shown and the view is within 5% of the bottom, the next page is
            // requested for appending, but only if no request is in flight and no append page has
            // come back empty.
            if (scrollPosition <= 0.05f && !noMoreResults && !loadingResults) {
                Debug.Log("List end");
                getMode = 0;
                if (onlineHighlightResultId >= 0) {
                    aroundIdMaxPage++;
                    getResults(aroundIdMaxPage);
                } else {
                    currentPage++;
                    getResults(currentPage);
                }
                
            }

            // When the view is within 5% of the top in around-result mode, the page before the
            // lowest loaded one is requested for prepending, down to page 0.
            if ((onlineHighlightResultId >= 0) && scrollPosition >= 0.95f && aroundIdMinPage > 0 && !loadingResults) {
                Debug.Log("List start");
                aroundIdMinPage--;
                getMode = 1;
                getResults(aroundIdMinPage);
            
            }
        }

        

        // Only the oldest queued page is turned into rows each frame.
        if (queuedResults != null && queuedResults.Count > 0) {
                addResultsToList(queuedResults[0].Results, queuedResults[0].End);
                totalShownResults += queuedResults[0].Results.Count;
                queuedResults.RemoveAt(0);
            
        }

        // The empty message appears only after an append request returns no rows and nothing was
        // ever loaded.
        if (!Offline && totalLoadedResults == 0 && noMoreResults && NoResultsText != null && !NoResultsText.activeSelf) {
            NoResultsText.SetActive(true);
            if (LoadingResultsText != null) {
                LoadingResultsText.SetActive(false);
            }
        }

        // The position is set again each frame until, rounded to two decimals, it reads back as
        // the target. forceScroll is then cleared to -1.
        if (forceScroll >= 0 && GetComponent<ScrollRect>().verticalNormalizedPosition != forceScroll) {
            GetComponent<ScrollRect>().verticalNormalizedPosition = forceScroll;
            if (Utils.Round(GetComponent<ScrollRect>().verticalNormalizedPosition, 2) == Utils.Round(forceScroll, 2)) {
                forceScroll = -1;
            }
        }
	}

    public void SetTrack(TrackInfo track)
    {
        this.track = track;
    }

    public void SetCar(int carId)
    {
        this.carId = carId;
    }

    public void SetRaceState(TrackManager.RaceStates state)
    {
        this.raceState = state;
    }

    void showLocalResults()
    {
        if (resultsList == null) {
            resultsList = track.GetTopResults(carId, 0);
        }
        if (LoadingResultsText != null) {
            LoadingResultsText.SetActive(false);
        }

        
        for (int i = 0; i < resultsList.Count; i++) {
            GameObject item = (GameObject)Instantiate(ResultItemPrefab);
            var resultListItem = item.GetComponent<ResultListItem>();
            // Ranks follow list position, so the first entry gets 1 whatever value it held before.
            resultsList[i].Ranking = i + 1;
            resultListItem.SetResultInfo(resultsList[i]);
            if (resultsList[i].ReplayPath != null) {
                resultListItem.SetReplay(resultsList[i].ReplayPath);
            } else {
                resultListItem.DisableReplay();
            }

            if (i == transform.parent.parent.GetComponent<ResultsMenuManager>().OfflineHighlightId) {
                resultListItem.Highlight(HighlightTextColor1, HighlightTextColor2);
                // With 10 results and row 2 highlighted, the target is 1 - 2 / 10 = 0.8, where 1
                // is the top.
                forceScroll = 1f - ((float)i / (float)resultsList.Count);
            }

            item.transform.SetParent(ItemPanel, false);
        }

        if (resultsList.Count == 0 && NoResultsText != null) {
            NoResultsText.SetActive(true);
            if (LoadingResultsText != null) {
                LoadingResultsText.SetActive(false);
            }
        }
    }

    void addResultsToList(List<TrackResult> results, bool end)
    {
        if (LoadingResultsText != null) {
            LoadingResultsText.SetActive(false);
        }
        if (results == null) {
            return;
        }

        if (end) {
            for (int i = 0; i < results.Count; i++) {
                addOnlineResult(results[i], results.Count);
            }
        } else {
            // Prepending walks the page backwards and moves each new row to the top. For A, B, C
            // it inserts C, then B above it, then A above that, so the page keeps its order above
            // the old rows.
            for (int i = results.Count - 1; i >= 0; i--) {
                addOnlineResult(results[i], results.Count).transform.SetAsFirstSibling();
            }
        }

        if (!highlighted && onlineHighlightResultId >= 0 && results.Find(obj => obj.ResultId == onlineHighlightResultId) != null) {
            highlighted = true;
            int index = results.FindIndex(obj => obj.ResultId == onlineHighlightResultId);
            Debug.Log("index " + index + "  " + (1f - ((float)index / (float)results.Count)));
            // The target comes from the row's index within this page and the page's size: index 5
            // of 25 gives 0.8.
            forceScroll = 1f - ( ((float)index / (float)results.Count));
        }
    }

    GameObject addOnlineResult(TrackResult result, int count)
    {
        GameObject item = (GameObject)Instantiate(ResultItemPrefab);
        var resultListItem = item.GetComponent<ResultListItem>();
        resultListItem.SetResultInfo(result);

        // A row can still be highlighted until the flag is set, and the flag is set only after the
        // whole page containing that result has been added.
        if (!highlighted && onlineHighlightResultId >= 0 && result.ResultId == onlineHighlightResultId) {
            HighlightedResult = result;
            resultListItem.Highlight(HighlightTextColor1, HighlightTextColor2);
        }

        item.transform.SetParent(ItemPanel, false);
        return item;
    }

    void getResults(int page)
    {
        // Tracks with a negative online id fetch nothing, and loadingResults is left unchanged.
        if (track.TrackOnlineId < 0) {
            return;
        }
        Debug.Log("Getting results for page " + page);
        loadingResults = true;
        OnlineResultsConnection resultsConn = new OnlineResultsConnection();
        resultsConn.GetResultsCompleted += this.gotResultsList;

        resultsConn.GetResults(track.TrackOnlineId, carId, resultsPerPage, page, OnlineResultsConnection.ResultSortMode.BestToWorst);
    }

    void getResultsByResult(int resultId)
    {
        Debug.Log("Getting results for id " + resultId);
        loadingResults = true;
        OnlineResultsConnection resultsConn = new OnlineResultsConnection();
        resultsConn.GetResultsCompleted += this.gotResultsList;

        // The service picks the page around the result. getMode is still 0 at this point, so that
        // page is appended.
        resultsConn.GetResultsById(resultId, resultsPerPage);
    }

    

    void gotResultsList(object sender, System.EventArgs e)
    {
        if (e == null) {
            throw new UnityException("Empty response from API?");
        } else {
            GetResultsResponseArgs results = e as GetResultsResponseArgs;
            
            // The first response in around-result mode sets both page bounds to the page the
            // service returned.
            if (onlineHighlightResultId >= 0 && !aroundIdInitialPagesSet) {
                aroundIdInitialPagesSet = true;
                aroundIdMinPage = results.Page;
                aroundIdMaxPage = results.Page;
            }
            if (results.Results.Count > 0) {
                if (getMode == 0) {
                    queuedResults.Add(new QueuedResultItem(results.Results, true));
                } else if (getMode == 1) {
                    queuedResults.Add(new QueuedResultItem(results.Results, false));
                }
            } else if (getMode == 0) {
                noMoreResults = true;
            }
            Debug.Log("loaded " + results.Results.Count);
            loadingResults = false;

            totalLoadedResults += results.Results.Count;
            initialGetDone = true;
        }
    }
}
