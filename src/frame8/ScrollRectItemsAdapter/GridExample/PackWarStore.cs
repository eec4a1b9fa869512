/*
 * Loads the Pack War store's packs from the server and shows them in a recycled grid. Start shows
 * a loading spinner and, one second later, sends a request; on success the packs are appended to
 * usersData, the lazy Data list grows by the same count and Refresh sizes the grid to match. Each
 * visible cell then reads its model from Data, hands it with the server time stamp to the cell's
 * store item and loads its two remote images.
 */
using System.Collections;
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    public class PackWarStore : GridAdapter<GridParams, MyStorePackViewsHolder>, ILazyListSimpleDataManager<PackDetail>
    {
        int preFetchedItemsCount = 50;
        public UnityEvent OnItemsUpdated;
        public StorePackScrollView adataObject;
        private ScrollRect _ScrollRect;
        List<PackDetail> usersData = new List<PackDetail>();
        public LazyList<PackDetail> Data { get; private set; }
        public int tableType;
        int startIntervel;
        bool noLeaders;

        static System.Action<bool, bool> bci; static System.Action<bool, bool> bcj;
        long serverTimeStamp;
        protected override void Awake()
        {
            base.Awake();
        }

        public void OnEnable()
        {
        }

        private void OnDisable()
        {
        }
        protected override void Start()
        {
            base.Start();
            StartPreFetching();
            AnalyticsManager.FirePage("PackBattle_PackStore");
            AnalyticsManager.FireActivity("PackBattlePackStore");
        }



        /// <summary>
        /// Ignores contentPanelEndEdgeStationary and always passes false; with no Data or an empty
        /// list the grid is left as it is.
        /// </summary>
        public override void Refresh(bool contentPanelEndEdgeStationary, bool keepVelocity = false)
        {
            if (Data != null)
                if (Data.Count > 0)
                {
                    _CellsCount = Data.Count;
                    base.Refresh(false, keepVelocity);
                }

        }

        protected override void UpdateCellViewsHolder(MyStorePackViewsHolder viewsHolder)
        {
            var model = Data[viewsHolder.ItemIndex];

            int itemIndex = viewsHolder.ItemIndex;
            string imageUrl = model.a_shp_img;
            // The store item component sits on the parent of the views object and gets the
            // driven-from tag and this screen's server time stamp.
            viewsHolder.views.gameObject.transform.parent.GetComponent<StorePackItemPW>().SetData(model, adataObject._drivenFrom, adataObject, serverTimeStamp, false);
            viewsHolder.iconRemoteImageFrame.Load(imageUrl, true, (bool fromCache, bool success) =>
            {
                // This callback will be executed when the image is loaded (or when failed). This is optional (you don't have to pass any callback), but is useful to check 'success' or to enable/disable some goodies
            });

            string imageUrl1 = model.a_bnr_img;
            viewsHolder.iconRemoteImageIcon.Load(imageUrl1, true, (bool fromCache, bool success) =>
            {
                // This callback will be executed when the image is loaded (or when failed). This is optional (you don't have to pass any callback), but is useful to check 'success' or to enable/disable some goodies

            });
        }


        bool IsRequestStillValid(int itemIndex, int itemIdexAtRequest, string imageURLAtRequest)
        {
            // Valid only if the index is in range, unchanged since the request and the row's
            // a_tp_img still equals the requested URL; the range check runs first, so Data is not
            // indexed past _CellsCount.
            return _CellsCount > itemIndex && itemIdexAtRequest == itemIndex && imageURLAtRequest == Data[itemIndex].a_tp_img;

        }


        #region public API

        void StartPreFetching()
        {

            GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
            // Delays the fetch by one second through Unity's string-based Invoke, so the name must
            // keep matching getLeaders.
            Invoke("getLeaders", 1f);

        }
        void getLeaders()
        {
            StartCoroutine(FetchItemModelsFromServer(OnPreFetchingFinished));
        }

        void OnPreFetchingFinished(List<PackDetail> other_users)
        {
            // The first batch builds the lazy list with CreateNewModel as its factory; later
            // batches append their count at the end. Example: 10 packs and then 5 give indices 10
            // to 14, which CreateNewModel reads from usersData[10..14] because both lists grow in
            // the same order.
            if (Data == null)
                Data = new LazyList<PackDetail>(CreateNewModel, other_users.Count);
            else
                Data.Insert(Data.Count, other_users.Count);

            Refresh();
        }

        IEnumerator FetchItemModelsFromServer(System.Action<List<PackDetail>> onDone)
        {
            GameManager gameManager = GameManager.getInstance();
            // Every branch stops the spinner that StartPreFetching started, including a failed
            // request and a missing top canvas.
            if (!noLeaders)
            {
                if (UIManager.Instance.CurrentView.SceneHandler.topCanvas != null)
                {
                    // The coroutine yields once after sending the request and does not wait for
                    // this callback.
                    gameManager.apiHandler.listingpackwarinstore(true, "0", "500", "false", (bool isSuccess, long timeStamp, List<PackDetail> packsList) =>
                    {
                        if (isSuccess)
                        {
                            serverTimeStamp = timeStamp;

                            // Advances by one plus the batch size on each success: 0, then 51,
                            // then 102.
                            startIntervel = 1 + startIntervel + preFetchedItemsCount;
                            if (usersData.Count <= 0)
                            {

                                if (packsList.Count > 0) usersData.AddRange(packsList);

                            }
                            else
                            {

                                if (packsList.Count > 0) usersData.AddRange(packsList);

                            }

                            onDone(packsList);
                            // The spinner is stopped here on success.
                            gameManager.stopLoadingSpinner();
                        }
                        else
                        {
                            gameManager.stopLoadingSpinner();
                        }
                    });

                }
                else
                {
                    gameManager.stopLoadingSpinner();
                }
            }
            else
            {
                gameManager.stopLoadingSpinner();
            }

            yield return null;
        }

        void OnReceivedNewModels(int newCount)
        {
            if (OnItemsUpdated != null)
                OnItemsUpdated.Invoke();
        }

        #endregion

        #region data source

        PackDetail CreateNewModel(int index)
        {
            // Indexes map straight onto usersData, so Data must not grow past usersData.Count.
            return usersData[index];
        }

        #endregion
    }
}
