/*
 * Renders a rating either as a row of star icons or as a Bootstrap progress bar, with optional
 * leading text, trailing text and a "value of max" caption. ShowStars picks the layout,
 * ShowValueInLine decides whether the caption sits above the rating or beside it, and setting
 * Visible to false renders nothing. Clicking the outer div flips the collapsed flag, which shows
 * or hides ChildContent in a card below. Each branch uses its own range of sequence numbers, so
 * the renderer can diff the star, bar and caption variants.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;

namespace SV.Client.Shared.TALDALIOComponents
{
    public class TALDALIORating : ComponentBase
    {
        [Parameter]
        public bool Visible { get; set; } = true;

        [Parameter]
        public decimal Value { get; set; }

        [Parameter]
        public int MaxValue { get; set; } = 5;

        [Parameter]
        public string ValueFormatString { get; set; } = "{0} de {1}";

        [Parameter]
        public string ValueClass { get; set; } = "fs-5 fw-bold";

        [Parameter]
        public int IconSize { get; set; } = 12;

        [Parameter]
        public bool ShowStars { get; set; } = true;

        [Parameter]
        public bool ShowValueInLine { get; set; } = false;

        [Parameter]
        public string Color { get; set; } = "warning";

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public string TextClass { get; set; } = "fs-6";

        [Parameter]
        public string EndText { get; set; }

        [Parameter]
        public string EndTextClass { get; set; } = "fs-6";

        /// <summary>
        /// Maps a "bg-" prefixed Bootstrap color name to a Radzen IconStyle. Only those seven exact
        /// strings match; anything else, including the default "warning" and null, falls back to
        /// Primary.
        /// </summary>
        protected IconStyle iconStyle
        {
            get
            {
                switch (Color)
                {
                    case "bg-primary":
                        return IconStyle.Primary;
                    case "bg-secondary":
                        return IconStyle.Secondary;
                    case "bg-success":
                        return IconStyle.Success;
                    case "bg-info":
                        return IconStyle.Info;
                    case "bg-warning":
                        return IconStyle.Warning;
                    case "bg-danger":
                        return IconStyle.Danger;
                    case "bg-light":
                        return IconStyle.Light;
                    default:
                        return IconStyle.Primary;
                }
            }
        }

        /// <summary>
        /// Starts as true, so ChildContent stays hidden until the first click.
        /// </summary>
        protected bool collapsed = true;

        /// <summary>
        /// Called by the outer div's click callback. Because that callback is created with this
        /// component as its receiver, the component re-renders after the flip without an explicit
        /// StateHasChanged.
        /// </summary>
        private void Toggle()
        {
            collapsed = !collapsed;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // No container is emitted at all, so ChildContent is hidden as well.
            if (!Visible)
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));

            // The caption goes above the rating only when a format string exists and inline
            // display is off; with inline display on, it is rendered later, beside the stars or
            // inside the bar. Placeholder {0} is Value and {1} is MaxValue, so the default format
            // with 3.5 and 5 yields "3.5 de 5", using the decimal separator of the current
            // culture.
            if (!string.IsNullOrEmpty(ValueFormatString) && !ShowValueInLine)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", ValueClass);
                builder.AddContent(4, string.Format(ValueFormatString, Value, MaxValue));
                builder.CloseElement();
            }

            if (ShowStars)
            {
                // Rounds Value up to a whole star, which marks the star that gets the half icon.
                // With Value 3.4 and MaxValue 5, partialStar is 4. Stars 1 to 3 are full because
                // 3.4 >= star. Star 4 fails both tests and is drawn half. Star 5 is empty because
                // 4 < 5. With a whole Value such as 3, partialStar is 3, so no half star appears.
                decimal partialStar = decimal.Ceiling(Value);

                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "hstack gap-2");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "text-truncate");
                builder.AddContent(9, Text);
                builder.CloseElement();
                builder.AddMarkupContent(10, "\r\n                ");
                builder.OpenElement(11, "div");
                // Color is joined to "text-" directly, so the default "warning" yields the class
                // "text-warning".
                builder.AddAttribute(12, "class", "hstack gap-1 text-" + Color + " fs-2");

                // The loop emits exactly MaxValue icons, and a MaxValue of zero or less emits
                // none. The same sequence numbers repeat for each star, which the renderer accepts
                // inside a loop.
                for (int star = 1; star <= MaxValue; star++)
                {
                    if (Value >= star)
                    {
                        builder.OpenElement(13, "svg");
                        builder.AddAttribute(14, "xmlns", "http://www.w3.org/2000/svg");
                        builder.AddAttribute(15, "width", IconSize);
                        builder.AddAttribute(16, "height", IconSize);
                        builder.AddAttribute(17, "fill", "currentColor");
                        builder.AddAttribute(18, "class", "bi bi-star-fill");
                        builder.AddAttribute(19, "viewBox", "0 0 16 16");
                        builder.AddMarkupContent(20, "<path d=\"M3.612 15.443c-.386.198-.824-.149-.746-.592l.83-4.73L.173 6.765c-.329-.314-.158-.888.283-.95l4.898-.696L7.538.792c.197-.39.73-.39.927 0l2.184 4.327 4.898.696c.441.062.612.636.282.95l-3.522 3.356.83 4.73c.078.443-.36.79-.746.592L8 13.187l-4.389 2.256z\"></path>");
                        builder.CloseElement();
                    }
                    else if (partialStar < star)
                    {
                        builder.OpenElement(21, "svg");
                        builder.AddAttribute(22, "xmlns", "http://www.w3.org/2000/svg");
                        builder.AddAttribute(23, "width", IconSize);
                        builder.AddAttribute(24, "height", IconSize);
                        builder.AddAttribute(25, "fill", "currentColor");
                        builder.AddAttribute(26, "class", "bi bi-star");
                        builder.AddAttribute(27, "viewBox", "0 0 16 16");
                        builder.AddMarkupContent(28, "<path d=\"M2.866 14.85c-.078.444.36.791.746.593l4.39-2.256 4.389 2.256c.386.198.824-.149.746-.592l-.83-4.73 3.522-3.356c.33-.314.16-.888-.282-.95l-4.898-.696L8.465.792a.513.513 0 0 0-.927 0L5.354 5.12l-4.898.696c-.441.062-.612.636-.283.95l3.523 3.356-.83 4.73zm4.905-2.767-3.686 1.894.694-3.957a.56.56 0 0 0-.163-.505L1.71 6.745l4.052-.576a.53.53 0 0 0 .393-.288L8 2.223l1.847 3.658a.53.53 0 0 0 .393.288l4.052.575-2.906 2.77a.56.56 0 0 0-.163.506l.694 3.957-3.686-1.894a.5.5 0 0 0-.461 0z\"></path>");
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(29, "svg");
                        builder.AddAttribute(30, "xmlns", "http://www.w3.org/2000/svg");
                        builder.AddAttribute(31, "width", IconSize);
                        builder.AddAttribute(32, "height", IconSize);
                        builder.AddAttribute(33, "fill", "currentColor");
                        builder.AddAttribute(34, "class", "bi bi-star-half");
                        builder.AddAttribute(35, "viewBox", "0 0 16 16");
                        builder.AddMarkupContent(36, "<path d=\"M5.354 5.119 7.538.792A.52.52 0 0 1 8 .5c.183 0 .366.097.465.292l2.184 4.327 4.898.696A.54.54 0 0 1 16 6.32a.55.55 0 0 1-.17.445l-3.523 3.356.83 4.73c.078.443-.36.79-.746.592L8 13.187l-4.389 2.256a.5.5 0 0 1-.146.05c-.342.06-.668-.254-.6-.642l.83-4.73L.173 6.765a.55.55 0 0 1-.172-.403.6.6 0 0 1 .085-.302.51.51 0 0 1 .37-.245zM8 12.027a.5.5 0 0 1 .232.056l3.686 1.894-.694-3.957a.56.56 0 0 1 .162-.505l2.907-2.77-4.052-.576a.53.53 0 0 1-.393-.288L8.001 2.223 8 2.226z\"></path>");
                        builder.CloseElement();
                    }
                }

                builder.CloseElement();

                // The inline caption and EndText both use EndTextClass and sit after the stars in
                // the same horizontal stack.
                if (!string.IsNullOrEmpty(ValueFormatString) && ShowValueInLine)
                {
                    builder.OpenElement(37, "span");
                    builder.AddAttribute(38, "class", EndTextClass + " text-truncate");
                    builder.AddContent(39, string.Format(ValueFormatString, Value, MaxValue));
                    builder.CloseElement();
                }

                if (!string.IsNullOrEmpty(EndText))
                {
                    builder.OpenElement(40, "span");
                    builder.AddAttribute(41, "class", EndTextClass + " text-truncate");
                    builder.AddContent(42, EndText);
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            else
            {
                // Splits the 12 grid columns between the labels and the bar at large widths. With
                // both Text and EndText set, each label gets 3 columns and the bar gets 6. With
                // only Text, Text gets 6 and the bar 6. With only EndText, EndText gets 6 and the
                // bar 6. With neither, both counts are 3 but no label is rendered, and the bar
                // takes 6. Below the large breakpoint every part is col-12 and they stack.
                int textColumns = (!string.IsNullOrEmpty(Text) ? 3 : 0) + (string.IsNullOrEmpty(EndText) ? 3 : 0);
                int endTextColumns = (string.IsNullOrEmpty(Text) ? 3 : 0) + (!string.IsNullOrEmpty(EndText) ? 3 : 0);
                int barColumns = 12 - textColumns - endTextColumns;
                // Gives the percentage of MaxValue, rounded to a whole number with decimal.Round's
                // default banker's rounding: Value 3.5 of 5 gives 70, and Value 1 of 8 gives 12.5,
                // which rounds to 12. A MaxValue of zero makes the decimal division throw
                // DivideByZeroException.
                decimal percent = decimal.Round(Value / MaxValue * 100, 0);

                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "row");

                if (!string.IsNullOrEmpty(Text))
                {
                    builder.OpenElement(45, "div");
                    builder.AddAttribute(46, "class", "col-12 col-lg-" + textColumns.ToString());
                    builder.OpenElement(47, "div");
                    builder.AddAttribute(48, "class", TextClass + " text-truncate");
                    builder.AddContent(49, Text);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "col-12 col-lg-" + barColumns.ToString());
                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "progress");
                // In this layout IconSize sets the bar height in pixels, while in the star layout
                // it sets the icon width and height.
                builder.AddAttribute(54, "style", "height: " + IconSize.ToString() + "px;");
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "progress-bar bg-" + Color);
                builder.AddAttribute(57, "role", "progressbar");
                builder.AddAttribute(58, "style", "width: " + percent.ToString() + "%;height:" + IconSize.ToString() + "px");
                builder.AddAttribute(59, "aria-valuenow", percent);
                builder.AddAttribute(60, "aria-valuemin", "0");
                builder.AddAttribute(61, "aria-valuemax", "100");
                // In this layout the inline caption is written as text inside the filled bar
                // itself.
                if (!string.IsNullOrEmpty(ValueFormatString) && ShowValueInLine)
                {
                    builder.AddContent(62, string.Format(ValueFormatString, Value, MaxValue));
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                if (!string.IsNullOrEmpty(EndText))
                {
                    builder.OpenElement(63, "div");
                    builder.AddAttribute(64, "class", "col-12 col-lg-" + endTextColumns.ToString());
                    builder.OpenElement(65, "div");
                    builder.AddAttribute(66, "class", EndTextClass + " text-truncate");
                    builder.AddContent(67, EndText);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            // Shown only when ChildContent is supplied and a click has expanded the component. The
            // card sits inside the clickable div, so a click within the card bubbles up and
            // collapses it again.
            if (ChildContent != null && !collapsed)
            {
                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "col-12 card card-body mt-2");
                builder.AddContent(70, ChildContent);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
