/*
 * Drives a support-ticket page with a category dropdown, the user's id and name, and mail and
 * message fields. Awake sets up the mail keyboard and fills the dropdown once from the category
 * list, showing uppercase group headers in bold above their indented entries. Each user change
 * refills the user fields, clears the message and resets the dropdown to its placeholder.
 * SendTicket reads the id back from the selected option and checks mail, message and category in
 * that order. It sends a RequestSupport action only when all three checks pass.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core.actions;
using drataVio.models;


namespace prefabs
{

    public class SupportPage : Page
    {

        public Text _textUsername;
        public Text _textUserID;
        public InputField _inputMail;
        public InputField _inputMessage;
        public Dropdown _categoryDropdown;

        /// <summary>
        /// Pairs an id, two parts joined by '_' except for the placeholder "0", with the text shown
        /// for it.
        /// </summary>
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
        /// Option type that carries the category id alongside its text, so SendTicket can read the
        /// id back from the selected option.
        /// </summary>
        private class DropDownOption : UnityEngine.UI.Dropdown.OptionData
        {
            public string id { get; private set; }

            public DropDownOption(string id, string text)
            {
                this.text = text;
                this.id = id;
            }
        }

        /// <summary>
        /// Entries are appended to the dropdown in this order, placeholder first.
        /// </summary>
        List<Category> _categories = new List<Category>();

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

            InitDropdown();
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
        /// Runs only while the page is enabled; when the user has no email, whatever is already in
        /// the mail field is kept.
        /// </summary>
        void OnUserChanged(object sender, ChangedArgs<User> e)
        {
            _textUserID.text = e.Now.userID.ToString();
            _textUsername.text = e.Now.name;
            if (e.Now.email != null) _inputMail.text = e.Now.email;
            _inputMessage.text = string.Empty; // Reset message, if page is opened again
            ResetDropdown();
        }

        /// <summary>
        /// Header rows use uppercased text and entry rows start with two spaces. InitDropdown and
        /// OnCategoryChange tell them apart by comparing a text with its uppercase form.
        /// </summary>
        private void SetCategories()
        {
            _categories.Clear();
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
        }

        private void InitDropdown()
        {
            SetCategories();
            foreach (var category in _categories)
            {
                var option = new DropDownOption(category.id, category.text);
                // Text equal to its uppercase form, once color codes are stripped, is treated as a
                // header and bolded; "  Foo" differs from "  FOO" and stays plain.
                if (option.text.StripHTMLColorCodes().ToUpper() == option.text.StripHTMLColorCodes())
                {
                    option.text = option.text.Bold();
                }
                _categoryDropdown.options.Add(option);
            }

            ResetDropdown();
        }

        /// <summary>
        /// Called from InitDropdown and on each user change, so the page comes back on the
        /// placeholder option each time.
        /// </summary>
        private void ResetDropdown()
        {
            // Init value and text
            _categoryDropdown.value = 0;
            _categoryDropdown.captionText.text = Models.i18n.Get("pleaseChoose");

            // Set style
            _categoryDropdown.captionText.fontSize = 24;
            _categoryDropdown.captionText.fontStyle = FontStyle.BoldAndItalic;
        }

        /// <summary>
        /// Same uppercase test as InitDropdown: header captions get the small bold italic style,
        /// entries the larger normal style.
        /// </summary>
        public void OnCategoryChange()
        {
            if (_categoryDropdown.captionText.text.ToUpper() == _categoryDropdown.captionText.text)
            {
                _categoryDropdown.captionText.fontSize = 24;
                _categoryDropdown.captionText.fontStyle = FontStyle.BoldAndItalic;
            }
            else
            {
                _categoryDropdown.captionText.fontSize = 32;
                _categoryDropdown.captionText.fontStyle = FontStyle.Normal;
            }
        }

        public void SendTicket()
        {
            // The explicit cast throws if the selected option is not a DropDownOption, so every
            // option must come from InitDropdown.
            DropDownOption selectedOption = (DropDownOption)_categoryDropdown.options[_categoryDropdown.value];
            if (selectedOption == null)
            {
                throw new System.NullReferenceException("selected ticket option invalid");
            }

            var category = selectedOption.id;
            // Example: "49_10" splits into "49" and "10", sent as separate arguments; the
            // placeholder "0" gives one part, which the third check below rejects.
            var categoryParts = category.Split('_');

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

    }
}
