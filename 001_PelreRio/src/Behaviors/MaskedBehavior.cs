using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace PelreRio.Behaviors
{
    /// <summary>
    /// Lays the text of an entry out on a mask as it is typed: each X of Mask takes the next typed
    /// character and every other mask character is put in literally ("XXXX  XXX  XXXX" turns
    /// "1123456789" into "1123  456  789"). It attaches to an Entry or to a view that holds one,
    /// such as CustomDarkEntryComponent. Typing past the mask is dropped.
    /// </summary>
    public class MaskedBehavior : Behavior<View>
    {
        private const char Slot = 'X';

        private Entry _entry;

        public string Mask { get; set; }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _entry = FindEntry(bindable);
            if (_entry == null)
                return;

            _entry.TextChanged += OnEntryTextChanged;
            ApplyMask(_entry);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            if (_entry != null)
                _entry.TextChanged -= OnEntryTextChanged;
            _entry = null;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// The masked form of <paramref name="text"/>. A literal is written only when a typed
        /// character follows it, so deleting backwards over a literal works.
        /// </summary>
        public string ApplyMask(string text)
        {
            if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(text))
                return text;

            var literals = Mask.Where(c => c != Slot).Distinct().ToArray();
            var typed = text.Where(c => !literals.Contains(c)).ToArray();

            var masked = new StringBuilder();
            var next = 0;
            foreach (var maskChar in Mask)
            {
                if (next >= typed.Length)
                    break;
                masked.Append(maskChar == Slot ? typed[next++] : maskChar);
            }
            return masked.ToString();
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
            => ApplyMask((Entry)sender);

        private void ApplyMask(Entry entry)
        {
            var masked = ApplyMask(entry.Text);
            // Setting the masked text raises TextChanged again; the mask of a masked text is itself.
            if (masked != entry.Text)
                entry.Text = masked;
        }

        private static Entry FindEntry(Element element)
        {
            if (element is Entry entry)
                return entry;

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                var found = FindEntry(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
