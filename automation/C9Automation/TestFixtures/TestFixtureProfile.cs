using C9Automation.Tools;
using System;

namespace C9Automation.TestFixtures
{
    /// <summary>
    /// Represents a base class for test fixture profiles, providing methods for configuration and duplication.
    /// </summary>
    /// <remarks>This class is designed to be extended by specific test fixture profiles, allowing for
    /// customizable behavior and configuration. It includes methods for setting parameters and duplicating profiles,
    /// ensuring flexibility in test fixture management.</remarks>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TP"></typeparam>
    public abstract class TestFixtureProfile<T, TP> : IDuplicatable<TestFixtureProfile<T, TP>> where T : ITestFixture where TP : TestFixtureProfile<T, TP>
    {
        /// <summary>
        /// Each concrete profile must return a new instance carrying every setting it adds, because
        /// SetParameter mutates whatever this returns and relies on the receiver staying untouched.
        /// </summary>
        public abstract TestFixtureProfile<T, TP> Duplicate();

        /// <summary>
        /// Configures the current instance using the specified action and returns the configured instance.
        /// </summary>
        /// <remarks>The method creates a new instance of type <typeparamref name="TP"/> by duplicating the
        /// current instance, applies the specified configuration, and returns the configured instance.</remarks>
        /// <param name="action">A delegate that defines the configuration to be applied to the instance. The delegate takes a
        /// parameter of type <typeparamref name="TP"/> and performs actions to configure it.</param>
        /// <returns>An instance of type <typeparamref name="TP"/> that has been configured by the specified action.</returns>
        public TP SetParameter(Action<TP> action)
        {
            // The cast holds only when Duplicate returns an instance of the concrete TP; a
            // subclass whose Duplicate returns another type fails here with an
            // InvalidCastException.
            TP duplicate = (TP)this.Duplicate();
            // The action runs on the copy, so a profile can be shared between tests and refined
            // from different points without one chain changing another.
            action(duplicate);
            return duplicate;
        }
    }

    /// <summary>
    /// Represents a test fixture profile that is associated with a specific page, providing methods to configure the
    /// associated page label or index.
    /// </summary>
    /// <remarks>The <see cref="TestFixtureProfileOnPage{T, TP}"/> class allows for the configuration of a test
    /// fixture profile to specify the page on which the fixture is applied. This can be done by setting either the page
    /// label or the page index using the <see cref="OnPage(string)"/> or <see cref="OnPage(int)"/> methods,
    /// respectively.</remarks>
    /// <typeparam name="T">The type of the test fixture, which must implement the <see cref="ITestFixture"/> interface.</typeparam>
    /// <typeparam name="TP">The type of the test fixture profile, which must derive from the <see cref="TestFixtureProfileOnPage{T, TP}"/>
    /// class.</typeparam>
    public abstract class TestFixtureProfileOnPage<T, TP> : TestFixtureProfile<T, TP> where T : ITestFixture where TP : TestFixtureProfileOnPage<T, TP>, new()
    {
        /// <summary>
        /// Each concrete profile turns its settings into the protobuf item sent for the given item
        /// id; PageLabel, PageNumber and LayoutEnabled are inputs it can read.
        /// </summary>
        internal abstract DrariRia.Dto.Item ToItem(string itemId);

        /// <summary>
        /// A null value means the setting was never chosen, not false or zero, so ToItem can tell
        /// an unset value from an explicit one.
        /// </summary>
        internal string? PageLabel { get; set; }
        internal int? PageNumber { get; set; }
        /// <summary>
        /// Only WithoutButton sets this, and only to false; true never comes from the methods
        /// shown, so the states seen in practice are null and false.
        /// </summary>
        internal bool? LayoutEnabled { get; set; }

        /// <summary>
        /// Creates a duplicate of the object.
        /// </summary>
        /// <returns>A new instance of the object that is an exact copy of the current instance.</returns>
        public override TestFixtureProfile<T, TP> Duplicate()
        {
            // The new() constraint on TP is what lets the base class build the copy without
            // knowing the concrete profile type.
            TP profile = new TP();
            // The cast reaches the internal properties through the base type; TP alone would allow
            // the same access, as the next two lines show.
            TestFixtureProfileOnPage<T, TP> profileOnPage = (TestFixtureProfileOnPage<T, TP>)profile;
            // Settings added by a subclass are not copied here, so a subclass must override
            // Duplicate and copy its own fields on top of this result.
            profileOnPage.PageLabel = this.PageLabel?.Duplicate();
            // Nullable ints and bools are value types, so plain assignment gives the copy its own
            // values.
            profile.PageNumber = this.PageNumber;
            profile.LayoutEnabled = this.LayoutEnabled;
            return profile;
        }

        /// <summary>
        /// Configures the test fixture to be applied on the page with the specified label.
        /// </summary>
        /// <remarks>This method creates a duplicate of the current fixture profile and sets the page label to the
        /// specified value. The original fixture profile remains unchanged.</remarks>
        /// <param name="pageLabel">The label of the page where the test fixture should be applied.</param>
        /// <returns>A new instance of type TP with the page label set to the specified value.</returns>
        public TP OnPage(string pageLabel)
        {
            // The label and the number are mutually exclusive: choosing one clears the other, so
            // the last OnPage call in a chain decides the page. For example,
            // OnPage(2).OnPage("Main") yields PageLabel "Main" and PageNumber null.
            return SetParameter((profile) =>
            {
                // A null or empty label is stored as given; nothing here checks it.
                profile.PageLabel = pageLabel;
                profile.PageNumber = null;
            });
        }

        /// <summary>
        /// Configures the test fixture to be applied on the specified page.
        /// </summary>
        /// <remarks>This method creates a duplicate of the current test fixture and sets the page to the
        /// specified page number. The original test fixture remains unchanged.</remarks>
        /// <param name="pageNumber">The page number to apply the test fixture onto.</param>
        /// <returns>A new instance of the test fixture with the specified page number applied.</returns>
        public TP OnPage(int pageNumber)
        {
            // Any int is accepted, including zero and negatives; whether numbering starts at 0 or
            // 1 is decided where ToItem reads the value.
            return SetParameter((profile) =>
            {
                profile.PageLabel = null;
                profile.PageNumber = pageNumber;
            });
        }

        /// <summary>
        /// Creates a new profile with the specified test fixture applied. This profile skip the button layout generation and therefor will not have any button customized.
        /// </summary>
        /// <returns>A new instance of type <typeparamref name="TP"/> that represents the profile with the specified test fixture.</returns>
        public TP WithoutButton()
        {
            // Calling this again on an already button-less profile only produces another copy with
            // the same setting.
            return SetParameter((profile) =>
            {
                profile.LayoutEnabled = false;
            });
        }
    }
}
