// My profile: view, pick a photo, update, back and home.
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Xunit;
using ZaldaTia.View;

namespace ZaldaTia.Tests
{
    public class ProfileTests : AppTest
    {
        // The menu's profile area, then the profile as the server holds it.
        async Task<MyProfile> OpenProfile(MainPage main)
        {
            // The current page is kept so the wait accepts only a newly shown profile page, not
            // one left from an earlier open.
            var before = Shown;
            Tap(Find<StackLayout>(main.Master, "profileSL"));
            await Until(() => Shown is MyProfile && Shown != before, "MyProfile shown");
            var profile = (MyProfile)Shown;
            // The designation label stays null until the profile has loaded, so it marks the load
            // as finished.
            await Until(() => Value(profile, "lblDesignationvalue") != null, "the profile loaded");
            return profile;
        }

        static string Value(Page page, string name) => Find<Label>(page, name).Text;

        /// <summary>
        /// Single() requires exactly one CircleImage inside the photo area.
        /// </summary>
        static CircleImage Photo(Page page) => All(Find<StackLayout>(page, "slImgeProfile")).OfType<CircleImage>().Single();

        // The bytes the photo shows, or null for the default picture.
        static byte[] Shows(CircleImage image)
        {
            // Any source that is not a stream, such as the named default picture, gives null.
            if (image.Source is not StreamImageSource stream)
                return null;
            // The bytes are copied out so tests compare content rather than stream objects.
            using var memory = new MemoryStream();
            stream.Stream().CopyTo(memory);
            return memory.ToArray();
        }

        // The photo the phone's gallery gives: a file written at run time.
        static void PhotoFile(params byte[] bytes)
        {
            // Each call gets a fresh temp subdirectory, while the name stays photo.jpg; the
            // failure alert later shows that name.
            var file = Path.Combine(Directory.CreateTempSubdirectory("zaldatia-photo").FullName, "photo.jpg");
            File.WriteAllBytes(file, bytes);
            // The gallery pick finds the picture through this variable, as the later taps rely on.
            Environment.SetEnvironmentVariable("DEVICE_PHOTO", file);
        }

        [Fact]
        public async Task View_shows_the_details_the_server_holds_and_a_dash_where_empty()
        {
            var profile = await OpenProfile(await LogIn("1001", "arun123"));
            Assert.Equal("ARUN KUMAR ( 1001 )", Value(profile, "lblUserNamevalue"));
            Assert.Equal("Software Engineer", Value(profile, "lblDesignationvalue"));
            Assert.Equal("Kumar Swamy", Value(profile, "lblFatherNamevalue"));
            Assert.Equal("Lakshmi Devi", Value(profile, "lblMotherNamevalue"));
            Assert.Equal("arun.kumar@zaldatia.example", Value(profile, "lblOfficialMailIDvalue"));
            Assert.Equal("12, 4th Cross, Jayanagar, Bengaluru", Value(profile, "lblPermanentAddressvalue"));
            Assert.Equal("B+", Value(profile, "lblBloodGroupValue"));
            Assert.Equal("Duser.png", Photo(profile).Source.ToString()); // the login gave no photo

            profile = await OpenProfile(await LogIn("1005", "kavya123"));
            Assert.Equal("KAVYA RAO ( 1005 )", Value(profile, "lblUserNamevalue"));
            Assert.Equal("Trainee Engineer", Value(profile, "lblDesignationvalue"));
            // An employee with none of these details stored shows a dash in each field.
            foreach (var name in new[] { "lblFatherNamevalue", "lblMotherNamevalue", "lblOfficialMailIDvalue", "lblPermanentAddressvalue", "lblBloodGroupValue" })
                Assert.Equal("-", Value(profile, name));
        }

        [Fact]
        public async Task Tapping_the_photo_shows_the_one_picked_from_the_gallery()
        {
            var profile = await OpenProfile(await LogIn("1001", "arun123"));
            Tap(Find<StackLayout>(profile, "slImgeProfile")); // nothing picked: the default picture stays
            Assert.Null(Shows(Photo(profile)));

            PhotoFile(1, 2, 3, 250);
            Tap(Find<StackLayout>(profile, "slImgeProfile"));
            // The photo appears asynchronously, so the wait checks for exactly the bytes written.
            await Until(() => Shows(Photo(profile)) is { } b && b.SequenceEqual(new byte[] { 1, 2, 3, 250 }), "the picked photo shown");

            File.Delete(Environment.GetEnvironmentVariable("DEVICE_PHOTO")); // the gallery fails to give the photo
            Tap(Find<StackLayout>(profile, "slImgeProfile"));
            // An alert naming the photo file appears, and the photo picked earlier stays shown.
            await Alert("photo.jpg");
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, Shows(Photo(profile)));
        }

        [Fact]
        public async Task Modify_saves_the_details_and_photo_and_the_next_login_shows_the_photo()
        {
            var main = await LogIn("1001", "arun123");
            var profile = await OpenProfile(main);
            var photo = new byte[] { 0xFB, 0xEF, 0xBE, 7 }; // base64 "++++Bw==": a '+' must reach the server as a '+'
            PhotoFile(photo);
            Tap(Find<StackLayout>(profile, "slImgeProfile"));
            // Only a non-null check here; the exact bytes are compared after the next login.
            await Until(() => Shows(Photo(profile)) != null, "the picked photo shown");
            Tap(WithText(profile, "Modify"));
            await Alert("Profile details updated successfully");

            // Reopening from the same main page after the update shows the details unchanged.
            profile = await OpenProfile(main);
            Assert.Equal("ARUN KUMAR ( 1001 )", Value(profile, "lblUserNamevalue"));
            Assert.Equal("Kumar Swamy", Value(profile, "lblFatherNamevalue"));
            Assert.Equal("arun.kumar@zaldatia.example", Value(profile, "lblOfficialMailIDvalue"));
            Assert.Equal("B+", Value(profile, "lblBloodGroupValue"));

            profile = await OpenProfile(await LogIn("1001", "arun123"));
            // A fresh login loads the photo from the server, so this proves the bytes survived the
            // round trip exactly.
            Assert.Equal(photo, Shows(Photo(profile)));
        }

        [Fact]
        public async Task Modify_with_no_photo_picked_saves_the_details_as_shown()
        {
            // An address with an '&', as the employee's other session saved it.
            await Call("updateUserProfile/json?EmpAutoID=105&address=" + Uri.EscapeDataString("Flat 3 & 4, MG Road"));
            var main = await LogIn("1005", "kavya123");
            var profile = await OpenProfile(main);
            // The '&' survives the escaped call and shows as stored.
            Assert.Equal("Flat 3 & 4, MG Road", Value(profile, "lblPermanentAddressvalue"));
            Tap(WithText(profile, "Modify"));
            await Alert("Profile details updated successfully");

            profile = await OpenProfile(main);
            // Saving without a picked photo sends the shown details back. The address keeps its
            // '&', and empty details stay dashes.
            Assert.Equal("Flat 3 & 4, MG Road", Value(profile, "lblPermanentAddressvalue"));
            Assert.Equal("-", Value(profile, "lblFatherNamevalue"));
        }

        [Fact]
        public async Task Back_and_Home_return_to_the_dashboard()
        {
            var main = await LogIn("1001", "arun123");
            var profile = await OpenProfile(main);
            Tap(WithText(profile, "Back"));
            // Back leads to the landing page. The profile is then reopened so Home is also tested
            // from the profile.
            await UntilShown<LandingPage>();

            profile = await OpenProfile(main);
            Tap(WithText(profile, "Home"));
            await UntilShown<LandingPage>();
        }
    }
}
