/*
 * Drives a support-ticket page variant that takes the category choice from a ListBox. Start fills
 * the list box with the category texts, using each entry's position as its key, and selects the
 * first entry. User changes refresh the user fields and prefill the mail. SendTicket maps the
 * selected key back to a category id by index, then runs the same mail, message and two-part
 * category checks before sending a RequestSupport action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core.actions;
using drataVio.models;


namespace prefabs
{

    public class SupportPageLB : Page
    {

        public Text _textUsername;
        public Text _textUserID;
        public InputField _inputMail;
        public InputField _inputMessage;

        public Text _textCategorySelected;
        public ListBox _ddlCategories;

        private struct Category
        {
            public string id;
            public string text;

            public Category(string id, string text)
            {
                this.id = id;
                this.text = text;
            }
        }

        /// <summary>
        /// Built in Start, so it stays null until Start has run; SendTicket indexes it with the
        /// list box value.
        /// </summary>
        List<Category> _categories;

        public override string GetTitle()
        {
            return Models.i18n.Get("support.page.title");
        }

        void Awake()
        {
            // iOS patch: Input field text reachability
            _inputMail.keyboardType = TouchScreenKeyboardType.EmailAddress;
            _inputMail.inputType = InputField.InputType.AutoCorrect;
            _inputMail.shouldHideMobileInput = false;
        }

        /// <summary>
        /// Lets the list box show the chosen option in its title.
        /// </summary>
        void Start()
        {
            SetCategories();
            _ddlCategories.changeTitleToSelectedOption = true;
        }

        void OnEnable()
        {
            ChangeEventSource<User>.Changed += OnUserChanged;
        }

        void OnDisable()
        {
            ChangeEventSource<User>.Changed -= OnUserChanged;
        }

        /// <summary>
        /// Unlike SupportPage, the message field and the selection are left as they were.
        /// </summary>
        void OnUserChanged(object sender, ChangedArgs<User> e)
        {
            _textUserID.text = e.Now.userID.ToString();
            _textUsername.text = e.Now.name;
            if (e.Now.email != null)
                _inputMail.text = e.Now.email;
        }

        public void SendTicket()
        {
            // valueInt works as a list index because SetCategories uses positions 0 to Count-1 as
            // the keys; for example, key 2 maps to "49_10".
            var category = _categories[_ddlCategories.valueInt].id;
            var categoryParts = category.Split('_');

            // Checks run in order and only the first failing one shows a dialog; the placeholder
            // id "0" fails the two-part check.
            if (_inputMail.text.Length <= 4 || !_inputMail.text.Contains("@"))
            {
                Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("support.missingMail"));
            }
            else if (_inputMessage.text.Length == 0)
            {
                Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("support.enterMessage"));
            }
            else if (categoryParts.Length != 2)
            {
                Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("support.chooseSubject"));
            }
            else
            {
                new RequestSupport(_inputMail.text, categoryParts[0], categoryParts[1], _inputMessage.text).Run();
            }
        }

        private void SetCategories()
        {
            _ddlCategories.Reset();
            _categories = new List<Category>();
            _categories.Add(new Category("0", Models.i18n.Get("pleaseChoose")));
            _categories.Add(new Category("49_9", Models.i18n.Get("49").ToUpper()));
            _categories.Add(new Category("49_10", "  " + Models.i18n.Get("10")));
            _categories.Add(new Category("49_11", "  " + Models.i18n.Get("11")));
            _categories.Add(new Category("49_12", "  " + Models.i18n.Get("12")));
            _categories.Add(new Category("49_13", "  " + Models.i18n.Get("13")));
            _categories.Add(new Category("49_9", "  " + Models.i18n.Get("9")));

            _categories.Add(new Category("50_9", Models.i18n.Get("50").ToUpper()));
            _categories.Add(new Category("50_14", "  " + Models.i18n.Get("10")));
            _categories.Add(new Category("50_15", "  " + Models.i18n.Get("11")));
            _categories.Add(new Category("50_16", "  " + Models.i18n.Get("12")));
            _categories.Add(new Category("50_18", "  " + Models.i18n.Get("13")));
            _categories.Add(new Category("50_9", "  " + Models.i18n.Get("9")));

            _categories.Add(new Category("52_52", Models.i18n.Get("52").ToUpper()));
            _categories.Add(new Category("52_51", "  " + Models.i18n.Get("51")));
            _categories.Add(new Category("52_53", "  " + Models.i18n.Get("53")));
            _categories.Add(new Category("52_54", "  " + Models.i18n.Get("54")));
            _categories.Add(new Category("52_52", "  " + Models.i18n.Get("52")));

            // Keys are plain positions: with 18 entries they run from 0 to 17, and titles hold the
            // display texts in the same order.
            int[] keys = new int[_categories.Count];
            string[] titles = new string[_categories.Count];
            int count = 0;
            foreach (var category in _categories)
            {
                keys[count] = count;
                titles[count] = category.text;
                count = count + 1;
            }

            _ddlCategories.SetOptions(keys, titles);
            // Selects the placeholder at index 0.
            _ddlCategories.SetSelectedIndex(0);
        }
    }
}
