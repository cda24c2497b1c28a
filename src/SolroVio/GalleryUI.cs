/*
 * The gallery screen with three pages picked by GalleryLabel. The story page lists StoryPreset
 * rows, each open from its level and replayed through GameManager.MainTalkEvent_Gallery, and the
 * CG pictures of AppreciationPreset, shown once the story engine reports them unlocked. The
 * customer page lists every CustomerPreset with its tap count; a customer never served stays
 * hidden. The boss page lists every BossCustomersPreset met so far with its defeat count, a replay
 * of its talk and a blacklist toggle that CustomerSystem.RandomIDBossCustomer reads. Each row is
 * a copy of its page's "Element" template, named after the preset ID, made once in Initialize and
 * redrawn whenever the page is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    /// <summary>
    /// Initialize must run once before Show, because it finds the panels, builds every row and
    /// wires the buttons. Show and SetGalleryLabel then only redraw rows that already exist. Since
    /// currentLabel starts as Null, nothing is redrawn until a tab is picked.
    /// </summary>
    public class GalleryUI : IUserInterface
    {
        /// <summary>
        /// Shown in place of the name of a customer or boss that has not been met yet.
        /// </summary>
        private const string LOCKED_NAME = "???";
        /// <summary>
        /// Folder prefixes joined with a preset's file name for Resources.Load: customer pictures
        /// here, and both CG thumbnails and full CGs under CG_PATH.
        /// </summary>
        private const string CUSTOMER_IMAGE_PATH = "Art/Customer/";
        private const string CG_PATH = "TalkScenario/Texture/Event/";

        /// <summary>
        /// Null has no case in UpdatePage, so Show redraws nothing until SetGalleryLabel picks a
        /// page.
        /// </summary>
        private GalleryLabel currentLabel = GalleryLabel.Null;

        private Button storyTab;
        private Button customerTab;
        private Button bossTab;

        private GameObject storyPage;
        private GameObject customerPage;
        private GameObject bossPage;

        /// <summary>
        /// In each list, index i holds the row for preset ID i + 1. CreateElements replaces these
        /// empty lists during Initialize.
        /// </summary>
        private List<Transform> storyElements = new List<Transform>();
        private List<Transform> cgElements = new List<Transform>();
        private List<Transform> customerElements = new List<Transform>();
        private List<Transform> bossElements = new List<Transform>();

        /// <summary>
        /// Full-size view of an unlocked CG; tapping it closes it.
        /// </summary>
        private GameObject cgView;
        /// <summary>
        /// The single full-size CG view shared by all CG rows; each unlocked tap only swaps its
        /// sprite.
        /// </summary>
        private Image cgViewImage;

        public GalleryUI() { }

        public override void Initialize(GameObject canvas)
        {
            // The passed canvas must contain GalleryUI/UIGroup with the Tabs, pages and CGView
            // children found below. base.Initialize is not called, so rootUI is set here.
            rootUI = canvas.transform.Find("GalleryUI").gameObject;
            Transform group = rootUI.transform.Find("UIGroup");

            storyTab = group.Find("Tabs/StoryBtn").GetComponent<Button>();
            customerTab = group.Find("Tabs/CustomerBtn").GetComponent<Button>();
            bossTab = group.Find("Tabs/BossBtn").GetComponent<Button>();

            storyPage = group.Find("StoryPage").gameObject;
            customerPage = group.Find("CustomerPage").gameObject;
            bossPage = group.Find("BossPage").gameObject;

            cgView = group.Find("CGView").gameObject;
            cgViewImage = cgView.transform.Find("Image").GetComponent<Image>();
            cgView.GetComponent<Button>().onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                cgView.SetActive(false);
            });
            // Hidden at start, so the view only appears after an unlocked CG is tapped.
            cgView.SetActive(false);

            // Each tab both switches the visible page and redraws it through SetGalleryLabel.
            storyTab.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                SetGalleryLabel(GalleryLabel.Stroy);
            });
            customerTab.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                SetGalleryLabel(GalleryLabel.Customer);
            });
            bossTab.onClick.AddListener(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE12");
                SetGalleryLabel(GalleryLabel.Boss);
            });

            // Rows are built once per Initialize. Story, CG and boss rows get their button and
            // toggle listeners here, while the Update methods only change text, images and locks.
            LoadStoryElements();
            LoadCGElements();
            LoadCustomerElements();
            LoadBossElements();

            // Runs after rootUI is set, so it looks for a BG child directly under the GalleryUI
            // object.
            SetBGCloseButton();

            // Without a fade, the gallery is inactive right after Initialize, with IsVisible
            // false.
            Hide(false);
        }

        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            base.Show(FadeIn, moveUp);
            // A CG left open on the last visit is closed, so the gallery reopens on its page list.
            cgView.SetActive(false);
            // Redraws from current save data, for example after a level-up or a new customer tap
            // since the last visit.
            UpdatePage();
        }

        public void SetGalleryLabel(GalleryLabel label)
        {
            currentLabel = label;

            // Exactly one page is active for Stroy, Customer or Boss. With Null, all three are
            // hidden.
            storyPage.SetActive(label == GalleryLabel.Stroy);
            customerPage.SetActive(label == GalleryLabel.Customer);
            bossPage.SetActive(label == GalleryLabel.Boss);

            // The open page's tab is the one that cannot be pressed.
            storyTab.interactable = label != GalleryLabel.Stroy;
            customerTab.interactable = label != GalleryLabel.Customer;
            bossTab.interactable = label != GalleryLabel.Boss;

            UpdatePage();
        }

        private void UpdatePage()
        {
            switch (currentLabel)
            {
                // The story page holds both the story list and the CG grid, so both are redrawn.
                case GalleryLabel.Stroy:
                    UpdateStoryElements();
                    UpdateCGElements();
                    break;
                case GalleryLabel.Customer:
                    UpdateCustomerElements();
                    break;
                case GalleryLabel.Boss:
                    UpdateBossElements();
                    break;
            }
        }

        /// <summary>
        /// Makes one copy of the template per ID under the template's parent. The template itself
        /// stays hidden.
        /// </summary>
        private List<Transform> CreateElements(Transform template, int count)
        {
            List<Transform> elements = new List<Transform>();
            // The template is hidden before copying, so every copy starts hidden and is activated
            // one by one. A count of 0 leaves only the hidden template.
            template.gameObject.SetActive(false);
            for (int i = 0; i < count; i++)
            {
                int ID = i + 1;
                // Copies share the template's parent, so they appear in the same scroll content in
                // ID order.
                Transform element = UnityEngine.Object.Instantiate(template.gameObject, template.parent).transform;
                // Rows are named by ID: a count of 3 gives rows named "1", "2" and "3".
                element.gameObject.name = ID.ToString();
                element.gameObject.SetActive(true);
                elements.Add(element);
            }
            return elements;
        }

        #region 劇情
        private void LoadStoryElements()
        {
            Transform template = storyPage.transform.Find("ScrollRect/Content/Element");
            // Rows are matched to GetAll by index, which assumes GetAll lists the same Length
            // presets in ID order.
            storyElements = CreateElements(template, Preset<StoryPreset>.Length);
            List<StoryPreset> presets = Preset<StoryPreset>.GetAll();
            for (int i = 0; i < storyElements.Count; i++)
            {
                // A fresh local for each pass, so each button's lambda keeps its own row's preset.
                StoryPreset preset = presets[i];
                storyElements[i].Find("Title").GetComponent<Text>().text = preset.title;
                storyElements[i].Find("LevelText").GetComponent<Text>().text = string.Format(ConstData.LEVEL_TEXT, preset.level.ToString());
                storyElements[i].GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The level is read at tap time, so a story unlocked after loading opens
                    // without rebuilding rows.
                    int playerLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
                    if (playerLevel < preset.level)
                    {
                        Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        // Example: a level 5 story tapped at player level 3 opens a one-button
                        // dialog. SystemPreset 73's text is filled with 5 as the first argument
                        // and 3 as the second.
                        string lockText = string.Format(Preset<SystemPreset>.Find(73).text, preset.level.ToString(), playerLevel.ToString());
                        MonoInstance<GameManager>.GetInstance().OpenDialog1Button(lockText, () =>
                        {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                        });
                        return;
                    }
                    // The story scene replaces this one and comes back to the café when it ends.
                    MonoInstance<GameManager>.GetInstance().MainTalkEvent_Gallery(preset.talkname);
                });
            }
        }

        private void UpdateStoryElements()
        {
            int playerLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
            List<StoryPreset> presets = Preset<StoryPreset>.GetAll();
            for (int i = 0; i < storyElements.Count; i++)
            {
                // Same test as the tap check: a level 5 story is open at player level 5 or above.
                bool open = playerLevel >= presets[i].level;
                storyElements[i].Find("Lock").gameObject.SetActive(!open);
            }
        }

        /// <summary>
        /// The CG rows use the same index-to-ID matching as the story rows.
        /// </summary>
        private void LoadCGElements()
        {
            Transform template = storyPage.transform.Find("CG/Content/Element");
            cgElements = CreateElements(template, Preset<AppreciationPreset>.Length);
            List<AppreciationPreset> presets = Preset<AppreciationPreset>.GetAll();
            for (int i = 0; i < cgElements.Count; i++)
            {
                AppreciationPreset preset = presets[i];
                cgElements[i].Find("Condition").GetComponent<Text>().text = preset.condition;
                cgElements[i].GetComponent<Button>().onClick.AddListener(() =>
                {
                    // A tap on a locked CG does nothing, not even the sound.
                    if (!MonoInstance<GameManager>.GetInstance().GetCGUnlock(preset.ID)) return;
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    // The full view loads preset.image, while the grid loads preset.thumbnail.
                    cgViewImage.sprite = Resources.Load<Sprite>(CG_PATH + preset.image);
                    cgView.SetActive(true);
                });
            }
        }

        private void UpdateCGElements()
        {
            List<AppreciationPreset> presets = Preset<AppreciationPreset>.GetAll();
            for (int i = 0; i < cgElements.Count; i++)
            {
                // Unlock state is asked for again on every redraw, so newly unlocked CGs appear
                // the next time the page is shown.
                bool unlock = MonoInstance<GameManager>.GetInstance().GetCGUnlock(presets[i].ID);
                Image thumbnail = cgElements[i].Find("Thumbnail").GetComponent<Image>();
                // A locked CG shows how to unlock it instead of its picture.
                thumbnail.sprite = unlock ? Resources.Load<Sprite>(CG_PATH + presets[i].thumbnail) : null;
                thumbnail.gameObject.SetActive(unlock);
                cgElements[i].Find("Lock").gameObject.SetActive(!unlock);
                cgElements[i].Find("Condition").gameObject.SetActive(!unlock);
            }
        }
        #endregion

        #region 客人
        private void LoadCustomerElements()
        {
            Transform template = customerPage.transform.Find("ScrollRect/Content/Element");
            // Customer rows get no listeners. All of their content is filled in
            // UpdateCustomerElements.
            customerElements = CreateElements(template, Preset<CustomerPreset>.Length);
        }

        private void UpdateCustomerElements()
        {
            ClickCountData[] clickCountData = MonoInstance<GameManager>.GetInstance().SaveSystem.ClickCountData;
            for (int i = 0; i < customerElements.Count; i++)
            {
                // Customer IDs run 1..N, like ClickCountData's index + 1.
                CustomerPreset preset = Preset<CustomerPreset>.Find(i + 1);
                // This is the ClickCountData[ID - 1] entry that Customer.OnClick increments, so a
                // customer shows here after their first tap.
                int count = clickCountData[i].ClickCount;
                // A count of 0 hides the name, introduction and picture and shows the lock. The
                // count, "0", is still shown.
                bool met = count > 0;

                Transform element = customerElements[i];
                element.Find("Name").GetComponent<Text>().text = met ? preset.name : LOCKED_NAME;
                element.Find("Introduction").GetComponent<Text>().text = met ? preset.introduction : string.Empty;
                element.Find("Count").GetComponent<Text>().text = count.ToString();
                Image image = element.Find("Image").GetComponent<Image>();
                image.sprite = met ? Resources.Load<Sprite>(CUSTOMER_IMAGE_PATH + preset.path) : null;
                image.gameObject.SetActive(met);
                element.Find("Lock").gameObject.SetActive(!met);
            }
        }
        #endregion

        #region Boss
        private void LoadBossElements()
        {
            Transform template = bossPage.transform.Find("ScrollRect/Content/Element");
            // Boss rows are matched to DefeatCountData by index, so that array needs at least as
            // many entries as there are BossCustomersPreset rows.
            bossElements = CreateElements(template, Preset<BossCustomersPreset>.Length);
            DefeatCountData[] defeatCountData = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData;
            for (int i = 0; i < bossElements.Count; i++)
            {
                // Boss IDs run 1..N, like DefeatCountData's index + 1.
                int bossID = i + 1;
                // Captured per row, so each toggle's listener saves the blacklist flag of its own
                // boss.
                DefeatCountData data = defeatCountData[i];

                bossElements[i].Find("ReplayBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    // Replays the boss talk by boss ID.
                    MonoInstance<GameManager>.GetInstance().CustomersEvent(bossID);
                });

                Toggle blacklist = bossElements[i].Find("Blacklist").GetComponent<Toggle>();
                // Set before the listener is added, so the saved state is not written back.
                blacklist.isOn = data.IsBlacklist;
                blacklist.onValueChanged.AddListener((value) =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    // The new value is stored and saved at once.
                    // CustomerSystem.RandomIDBossCustomer reads this flag when it picks a boss.
                    data.IsBlacklist = value;
                    data.SaveBlacklist();
                });
            }
        }

        private void UpdateBossElements()
        {
            DefeatCountData[] defeatCountData = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData;
            for (int i = 0; i < bossElements.Count; i++)
            {
                BossCustomersPreset preset = Preset<BossCustomersPreset>.Find(i + 1);
                DefeatCountData data = defeatCountData[i];
                // Met is based on HasAppeared, not on defeats, so a boss met but never defeated is
                // shown with a count of 0.
                bool met = data.HasAppeared;

                Transform element = bossElements[i];
                element.Find("Name").GetComponent<Text>().text = met ? preset.name : LOCKED_NAME;
                element.Find("Introduction").GetComponent<Text>().text = met ? preset.introduction : string.Empty;
                element.Find("Count").GetComponent<Text>().text = data.DefeatCount.ToString();
                Image image = element.Find("Image").GetComponent<Image>();
                // A new sprite is created on each redraw of a met boss.
                image.sprite = met ? GetBossSprite(preset) : null;
                image.gameObject.SetActive(met);
                element.Find("Lock").gameObject.SetActive(!met);
                // Only a boss already met can be replayed or kept from coming back.
                element.Find("ReplayBtn").gameObject.SetActive(met);
                element.Find("Blacklist").gameObject.SetActive(met);
            }
        }

        /// <summary>
        /// Boss pictures are textures in the story folder, as on the PK screen.
        /// </summary>
        private Sprite GetBossSprite(BossCustomersPreset preset)
        {
            Texture2D texture = Resources.Load<Texture2D>(ConstData.BOSS_CG_PATH + preset.imagePath);
            // The sprite covers the whole texture with a centered pivot.
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
        #endregion
    }
}
