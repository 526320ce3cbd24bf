/*
 * A fresh device starts on the Register form, with each field showing its placeholder text and a
 * Register button.
 */
using Xunit;

namespace Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void The_app_opens_on_the_Register_form()
        {
            var screen = Do("show");
            Assert.StartsWith("Register", screen);
            // Each field is rendered as its name and placeholder in brackets.
            Assert.Contains("[mobno: Enter Mobile No.]", screen);
            Assert.Contains("[username: Enter User Name.]", screen);
            Assert.Contains("[compname: Enter Company Name]", screen);
            Assert.Contains("Date of Birth", screen);
            Assert.Contains("<Register>", screen);
        }
    }
}
