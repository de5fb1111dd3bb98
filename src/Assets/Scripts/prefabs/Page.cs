/*
 * Runs the single popup window and its pages. The Window is reached through
 * UiController.content.window. Its Start keys each child of contentPrefabs by GameObject tag,
 * registers each page under the content object, and hides itself. Show looks up a page by the part
 * of the tag before the first dot, and showing the tag that is already current toggles it off.
 * PageCollection is a page built from child TabPages, each with a button in a tab container, and
 * it picks the tab whose tag matches the full tag, or else the first enabled one. After a page or
 * tab changes, UpdateWindow takes the title and size from the current page and resizes the
 * background, title and content to match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;
using drataVio.core;
using drataVio.models;
using scene.audio;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public abstract class Page : MonoBehaviour
    {
        /// <summary>
        /// Lets a caller configure the page, cast to T, before it becomes visible.
        /// </summary>
        public delegate void InitDelegate<in T>(T wc) where T : Page;

        protected Window _window;

        public abstract string GetTitle();

        public virtual void Register(Window window)
        {
            _window = window;
            transform.SetParent(window.content.transform);
        }

        public virtual Rect GetDimensions()
        {
            // Requires a RectTransform; otherwise the cast yields null and reading rect throws.
            return (transform as RectTransform).rect;
        }

        public virtual void Show(string tag)
        {
            gameObject.SetActive(true);
        }

        public virtual void Show<T>(string tag, InitDelegate<T> initDelegate) where T : Page
        {
            if (initDelegate != null)
            {
                // The as cast passes null to the delegate when the page is not a T.
                initDelegate(this as T);
            }

            Show(tag);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void Close()
        {
            _window.HideWindow();
        }
    }

    public class PageCollection : Page
    {
        public GameObject tabContainerPrefab;
        /// <summary>
        /// Holds the tabs in the order of the collection's child transforms.
        /// </summary>
        protected readonly List<Tab> _tabs = new List<Tab>();
        protected GameObject _tabContainer;
        protected Tab _active;

        protected ReadOnlyCollection<Tab> tabs => new ReadOnlyCollection<Tab>(_tabs);

        /// <summary>
        /// The window is updated after _active changes and before the tab is shown, so the title
        /// and size come from the new tab.
        /// </summary>
        private void SetTabActive(Tab tab)
        {
            if (tab == _active)
            {
                return;
            }

            HideTab();
            _active = tab;
            _window.UpdateWindow();
            ShowTab();
        }

        private void ShowTab()
        {
            _active.page.Show(_active.page.tag);
            _active.SetActive(true);
        }

        private void HideTab()
        {
            // Null until a tab has been chosen.
            if (_active == null)
            {
                return;
            }

            _active.SetActive(false);
            _active.page.Hide();
        }


        public override string GetTitle()
        {
            return _active.page.GetTitle();
        }

        /// <summary>
        /// Only the GameObject is activated through the base class. The delegate then receives the
        /// chosen tab page, not the collection. For the tag "Shop.Skins", Window finds the page
        /// "Shop", and this method picks the enabled tab tagged "Shop.Skins", or else the first
        /// enabled tab.
        /// </summary>
        public override void Show<T>(string tag, InitDelegate<T> initDelegate)
        {
            base.Show(tag);
            HideTab();
            UpdateTabs();
            _active = _tabs.FirstOrDefault(e => e.enabled && e.page.CompareTag(tag));
            if (_active == null)
            {
                _active = _tabs.FirstOrDefault(e => e.enabled);
            }

            if (_active == null)
            {
                // Thrown when every tab is disabled.
                throw new InvalidOperationException("no active tab (tag = " + tag + ")");
            }

            if (initDelegate != null)
            {
                initDelegate(_active.page as T);
            }

            _tabContainer.SetActive(true);
            ShowTab();
        }

        public override void Register(Window window)
        {
            base.Register(window);
            // Repeated registration reparents the page again, but it does not build a second tab
            // container.
            if (_tabContainer != null)
            {
                return;
            }

            _tabContainer = _window.tabs.AddInstance(tabContainerPrefab);
            _tabContainer.name = name + "Tabs";
            _tabContainer.SetActive(false);
            // Each direct child becomes a tab, and each one needs a TabPage component, because the
            // Tab constructor reads its prefab and icon.
            foreach (Transform child in transform)
            {
                _tabs.Add(new Tab(this, child.GetComponent<TabPage>()));
            }

            // Tab visibility is refreshed once the UI is initialized, and OnTabsChanged then makes
            // sure the active tab is an enabled one.
            UiController.InitializedEvent += () =>
            {
                UpdateTabs();
                OnTabsChanged();
            };
        }

        public override void Hide()
        {
            base.Hide();
            _tabContainer.SetActive(false);
            HideTab();
        }

        public override Rect GetDimensions()
        {
            return _active.page.GetDimensions();
        }

        public void OnTabsChanged()
        {
            if ((_active != null) && _active.enabled)
            {
                return;
            }

            // First throws InvalidOperationException when no tab is enabled.
            _active = _tabs.Where(e => e.enabled).First();
        }

        protected void UpdateTabs()
        {
            foreach (Tab tab in _tabs)
            {
                tab.SetEnabled(tab.page.IsEnabled());
            }
        }

        public class Tab
        {
            private readonly PageCollection _pageCollection;
            private readonly TabPage _page;
            private readonly TabButton _tabButton;

            public Tab(PageCollection pageCollection, TabPage page)
            {
                _pageCollection = pageCollection;
                _page = page;
                // Uses the collection's _tabContainer, so Register must create the container
                // before any Tab is built.
                _tabButton = pageCollection._tabContainer.AddInstance<TabButton>(page.tabPrefab);
                _tabButton.icon.sprite = page.tabIcon;
                _tabButton.RegisterTarget(this);
                SetActive(false);
            }

            public bool enabled { get; private set; }

            public TabPage page => _page;

            public void OnTabClick()
            {
                _pageCollection.SetTabActive(this);
                Sound.WINDOW_OPEN.Play();
            }

            public void SetActive(bool active)
            {
                _tabButton.SetActive(active);
            }

            public void SetEnabled(bool enabled)
            {
                this.enabled = enabled;
                // A disabled tab has its button hidden as well.
                _tabButton.gameObject.SetActive(enabled);
            }
        }
    }

    public abstract class TabPage : Page
    {
        public Sprite tabIcon;
        public GameObject tabPrefab;

        public virtual bool IsEnabled()
        {
            return true;
        }
    }

    public class Window : MonoBehaviour
    {
        public GameObject title;
        public GameObject content;
        public GameObject tabs;

        public GameObject contentPrefabs;
        private Image _background;
        private Page _current;
        private Dictionary<string, Page> _pages;
        private Text _titleText;

        private static Window GetInstance()
        {
            return UiController.content.window;
        }

        public static bool IsVisible()
        {
            return GetInstance().gameObject.activeSelf;
        }

        public static void Show(string contentTag)
        {
            GetInstance().ShowContent(contentTag, (Page.InitDelegate<Page>)null);
        }

        public static void Show<T>(string contentTag, Page.InitDelegate<T> pageInitDelegate) where T : Page
        {
            GetInstance().ShowContent(contentTag, pageInitDelegate);
        }

        public static void Hide(bool withSound = true)
        {
            GetInstance().HideWindow(withSound);
        }

        public void Start()
        {
            _background = content.GetComponent<Image>();
            _titleText = title.GetComponentInChildren<Text>();
            // ToDictionary throws on duplicate tags, so each page needs a distinct tag.
            _pages = contentPrefabs.Children().ToDictionary(go => go.tag, go => go.GetComponent<Page>());
            foreach (Page value in _pages.Values)
            {
                value.Register(this);
            }

            // Starts hidden without a sound.
            Hide(false);
        }

        public void HideWindow(bool withSound = true)
        {
            if (withSound)
            {
                Sound.WINDOW_CLOSE.Play();
            }

            gameObject.SetActive(false);
            // A Unity object converts to false when it is null or destroyed.
            if (_current)
            {
                HideCurrent(false);
            }
        }

        private void HideCurrent(bool withSound = true)
        {
            if (withSound)
            {
                Sound.WINDOW_CLOSE.Play();
            }
            _current.Hide();
            _current = null;
        }

        private void ShowContent<T>(string tag, Page.InitDelegate<T> windowContentInit) where T : Page
        {
            if (string.IsNullOrEmpty(tag))
            {
                throw new InvalidOperationException("window tag is empty");
            }

            if (!gameObject.activeSelf)
            {
                Sound.WINDOW_OPEN.Play();
            }

            // The window stays inactive unless a page is actually shown below; the toggle-off and
            // page-hide paths leave it closed.
            gameObject.SetActive(false);
            // "Shop.Skins" gives the page key "Shop".
            var pageTag = tag.Split('.')[0];
            if (_current)
            {
                // Compares the full tag. If the current page is tagged "Shop", the tag "Shop"
                // closes it, while "Shop.Skins" hides it and shows it again on that tab.
                if (_current.CompareTag(tag))
                {
                    HideCurrent();
                    return;
                }

                HideCurrent();
            }

            if (!_pages.TryGetValue(pageTag, out var page))
            {
                throw new InvalidOperationException("window tag not found (tag = " + pageTag + ")");
            }

            // A page that is active without being current is only hidden, and the window remains
            // inactive.
            if (page.gameObject.activeSelf)
            {
                page.Hide();
            }
            else
            {
                Show(page, tag, windowContentInit);
            }
        }

        private void Show<T>(Page page, string tag, Page.InitDelegate<T> pageInitDelegate) where T : Page
        {
            gameObject.SetActive(true);
            page.Show(tag, pageInitDelegate);
            // _current is set before UpdateWindow, which reads the title and size from it.
            _current = page;
            UpdateWindow();
        }

        public void UpdateWindow()
        {
            _titleText.text = _current.GetTitle();
            Rect dimensions = _current.GetDimensions();
            float width = dimensions.width;
            float height = dimensions.height;
            _background.rectTransform.sizeDelta = new Vector2(width, height);
            RectTransform titleTransform = title.transform as RectTransform;
            titleTransform.sizeDelta = new Vector2(width, titleTransform.rect.height);
            RectTransform contentTransform = content.transform as RectTransform;
            contentTransform.sizeDelta = new Vector2(width, height);
            // Places the content below the title: a height of 400 and a title height of 60 give y
            // = -200 - 60 = -260.
            contentTransform.anchoredPosition = new Vector2(0f, -height * 0.5f - titleTransform.rect.height);
        }
    }
}
