/*
 * Static classes, one per refactoring or feature, expose read-only string properties that return
 * fixed English literals: names, descriptions, action hints, captions and a few format templates.
 * Callers read them as Class.Property. Nothing here holds state or needs initializing, and every
 * getter except those of ShortCutHint returns the same literal on each call. Because these are
 * properties rather than const fields, the text is read from this assembly at run time instead of
 * being copied into callers when they compile. Members that hold {0} or {1} as placeholders are
 * templates for String.Format; the rest are shown as they are.
 */
namespace DevExpress.Refactor.Core.UI
{
  // The texts the refactorings show: their names, descriptions, action hints and the captions of their
  // menus and hints. The names and descriptions are those their designers hold.
  public static class AddAssociatedControlID
  {
    /// <summary>
    /// Unlike Name, this hint text is the class name without spaces; AddRunAt, ConvertToPixels,
    /// ConvertToPoints, ConvertToSkin, MakeIdUnique, ReorderAttributes and both ToggleViewState
    /// classes follow the same pattern.
    /// </summary>
    public static string ActionHintText { get { return "AddAssociatedControlID"; } }
    /// <summary>
    /// The escaped quotes become literal double quotes around AssociatedControlID in the returned
    /// text.
    /// </summary>
    public static string Description { get { return "Adds to Label control \"AssociatedControlID\" attribute that when set automatically sets focus to the associated control if you click on the label."; } }
    public static string Name { get { return "Add AssociatedControlID Attribute"; } }
  }

  public static class AddBlockDelimiters
  {
    /// <summary>
    /// This class has no ActionHintText, only Name and Description; the ampersand and the braces
    /// are ordinary characters of the string.
    /// </summary>
    public static string Description { get { return "Embeds this statement inside block delimiters (e.g., \"{\" & \"}\" in C#)."; } }
    public static string Name { get { return "Add Block Delimiters"; } }
  }

  public static class AddContract
  {
    /// <summary>
    /// AddContract's Name and Description are general; AddContractOutParameters,
    /// ExitMethodContract, ThrowExceptionsContract and UseParameterAssertionsContract each describe
    /// one specific kind of check.
    /// </summary>
    public static string Description { get { return "Add a contract for the current caret position."; } }
    public static string Name { get { return "Add Contract"; } }
  }

  public static class AddContractOutParameters
  {
    public static string Description { get { return "Adds assertions that the out parameters were assigned before the method exits."; } }
    /// <summary>
    /// This Name is a bare noun phrase rather than an action; ExitMethodContract,
    /// ThrowExceptionsContract and UseParameterAssertionsContract likewise use the short Names Exit
    /// Method, Throw Exceptions and Assertion.
    /// </summary>
    public static string Name { get { return "Out Parameters"; } }
  }

  public static class AddEndTag
  {
    /// <summary>
    /// AddEndTag and RemoveEndTag are opposites, and each has only Name and Description.
    /// </summary>
    public static string Description { get { return "Adds end tag."; } }
    public static string Name { get { return "Add End Tag"; } }
  }

  /// <summary>
  /// Alone among these classes it has CancelText and UndoDescription; UndoDescription returns the
  /// same literal as Name, while ActionHintText and CancelText use the wording Introduce Parameter
  /// instead.
  /// </summary>
  public static class AddParameter
  {
    public static string ActionHintText { get { return "Introduce Parameter"; } }
    public static string CancelText { get { return "Introduce Parameter Cancelled"; } }
    public static string Description { get { return "Introduces a new parameter at the caret."; } }
    public static string Name { get { return "Add Parameter"; } }
    public static string UndoDescription { get { return "Add Parameter"; } }
  }

  public static class AddRunAt
  {
    public static string ActionHintText { get { return "AddRunAt"; } }
    /// <summary>
    /// The escaped quotes keep the attribute value quoted in the text, exactly as runat="server"
    /// appears in markup.
    /// </summary>
    public static string Description { get { return "Adds runat=\"server\" attribute to controls or tags."; } }
    public static string Name { get { return "Add RunAt Attribute"; } }
  }

  public static class AddToInterface
  {
    public static string Description { get { return "Adds this method to the interface."; } }
    public static string Name { get { return "Add to Interface"; } }
  }

  /// <summary>
  /// Besides Name and Description it holds one hint text per validator kind, five in all; they are
  /// only text, so editing one changes what is shown but not which validator is added.
  /// </summary>
  public static class AddValidator
  {
    public static string CompareValidatorHintText { get { return "Adds a CompareValidator that compares the value of this control with a value or with another control."; } }
    public static string CustomValidatorHintText { get { return "Adds a CustomValidator that checks the value of this control with your own validation code."; } }
    public static string Description { get { return "Adds a selected Validator to the active input control."; } }
    public static string Name { get { return "Add Validator"; } }
    public static string RangeValidatorHintText { get { return "Adds a RangeValidator that checks that the value of this control lies within a range."; } }
    public static string RegularExpressionValidatorHintText { get { return "Adds a RegularExpressionValidator that checks the value of this control against a pattern."; } }
    public static string RequiredFieldValidatorHintText { get { return "Adds a RequiredFieldValidator that makes this control a required field."; } }
  }

  /// <summary>
  /// There is no Name or Description here, only two short phrases that differ in whether the active
  /// element or the selection is meant, the same split SurroundWithUpdatePanel makes with
  /// DescriptionActiveElement and DescriptionSelection.
  /// </summary>
  public static class AspStrings
  {
    public static string ActiveElementGoesHere { get { return "Active element goes here"; } }
    public static string SelectionGoesHere { get { return "Selection goes here"; } }
  }

  public static class BreakApartArguments
  {
    /// <summary>
    /// Paired with LineUpArguments, whose Description moves the arguments back onto one line.
    /// </summary>
    public static string Description { get { return "Breaks the arguments of this call apart into several lines."; } }
    public static string Name { get { return "Break Apart Arguments"; } }
  }

  /// <summary>
  /// This class defines only Description, so a reference to BreakApartConditional.Name would not
  /// compile.
  /// </summary>
  public static class BreakApartConditional
  {
    /// <summary>
    /// The &amp;&amp; in the text is the C# logical-and operator, written as plain characters.
    /// </summary>
    public static string Description { get { return "Breaks this conditional apart into nested conditionals, one for each operand of its && operators."; } }
  }

  public static class BooleanToEnum
  {
    /// <summary>
    /// ActionHintText and Name return the same literal here, as in many classes below; because they
    /// are separate properties, either can change without affecting the other.
    /// </summary>
    public static string ActionHintText { get { return "Boolean to Enum"; } }
    public static string Description { get { return "Converts a boolean type to an enumeration, updating client code if necessary."; } }
    public static string Name { get { return "Boolean to Enum"; } }
  }

  public static class ChangeTag
  {
    /// <summary>
    /// ChangeTag, RemoveTag and SurroundWithTag all work on a tag pair; only ChangeTag and
    /// RemoveTag have an ActionHintText, and each equals its Name.
    /// </summary>
    public static string ActionHintText { get { return "Change Tag"; } }
    public static string Description { get { return "Changes a <tag></tag> pair to a user-specified tag."; } }
    public static string Name { get { return "Change Tag"; } }
  }

  public static class CollapseAccessors
  {
    public static string Description { get { return "Collapses simple getter or setter code onto a single line."; } }
    public static string Name { get { return "Collapse Accessors"; } }
    /// <summary>
    /// Name and NameMulti return the same literal, and NameSingle drops the plural s;
    /// ExpandAccessors has the same three-way split with Expand in place of Collapse.
    /// </summary>
    public static string NameMulti { get { return "Collapse Accessors"; } }
    public static string NameSingle { get { return "Collapse Accessor"; } }
  }

  public static class CollapseGetter
  {
    /// <summary>
    /// CollapseGetter and CollapseSetter narrow CollapseAccessors' Description to one accessor
    /// each; ExpandGetter and ExpandSetter are their counterparts.
    /// </summary>
    public static string Description { get { return "Collapses simple getter code onto a single line."; } }
    public static string Name { get { return "Collapse Getter"; } }
  }

  public static class CollapseSetter
  {
    public static string Description { get { return "Collapses simple setter code onto a single line."; } }
    public static string Name { get { return "Collapse Setter"; } }
  }

  public static class CombineConditionals
  {
    /// <summary>
    /// CombineConditionals covers nested or sibling conditionals, while ConsolidateConditionals
    /// covers only siblings; their Names differ, so callers can tell them apart by Name.
    /// </summary>
    public static string Description { get { return "Combines nested or sibling conditionals that lead to the same code into one conditional."; } }
    public static string Name { get { return "Combine Conditionals"; } }
  }

  public static class CompressAssignment
  {
    public static string Description { get { return "Compresses a assignment to assignment in short form."; } }
    public static string Name { get { return "Compress Assignment"; } }
  }

  public static class CompressToTernaryExpression
  {
    /// <summary>
    /// ActionHintText is a shortened Name; ExpandTernaryExpression, the reverse refactoring,
    /// shortens its Name the same way to Expand Ternary.
    /// </summary>
    public static string ActionHintText { get { return "Compress to Ternary"; } }
    public static string Description { get { return "Compresses active if statement to ternary conditional expression."; } }
    public static string Name { get { return "Compress to Ternary Expression"; } }
  }

  public static class ConcatenateStrings
  {
    public static string Description { get { return "Combines two or more concatenated string literals into a single string."; } }
    public static string Name { get { return "Concatenate Strings"; } }
  }

  public static class ConsolidateConditionals
  {
    public static string Description { get { return "Combines sibling conditionals that lead to the same code into one conditional whose condition joins theirs."; } }
    public static string Name { get { return "Consolidate Conditionals"; } }
  }

  public static class ConsolidateUsingStatements
  {
    /// <summary>
    /// This is the reverse of SplitUsingStatement, which splits one using statement into several.
    /// </summary>
    public static string Description { get { return "Consolidates using statements into a single statement."; } }
    public static string Name { get { return "Consolidate Using Statements"; } }
  }

  public static class ConvertIsNothingCall
  {
    /// <summary>
    /// ActionHintText keeps the call form, IsNothing Call, while Name uses the Is Nothing operator
    /// form; the Description shows both, with escaped quotes around the target form.
    /// </summary>
    public static string ActionHintText { get { return "Convert IsNothing Call"; } }
    public static string Description { get { return "Converts IsNothing(expression) call to an appropriate \"expression is Nothing\" check."; } }
    public static string Name { get { return "Convert to Is Nothing"; } }
  }

  public static class ConvertColorToHEX
  {
    /// <summary>
    /// The three color classes share one shape: ActionHintText equals Name, and only the target
    /// notation changes, HEX, named or RGB.
    /// </summary>
    public static string ActionHintText { get { return "Convert Color to HEX"; } }
    public static string Description { get { return "Converts a color to the equivalent hexadecimal representation."; } }
    public static string Name { get { return "Convert Color to HEX"; } }
  }

  public static class ConvertColorToName
  {
    public static string ActionHintText { get { return "Convert Color to Named Color"; } }
    public static string Description { get { return "Converts a color to the equivalent named color representation."; } }
    public static string Name { get { return "Convert Color to Named Color"; } }
  }

  public static class ConvertColorToRGB
  {
    public static string ActionHintText { get { return "Convert Color to RGB"; } }
    public static string Description { get { return "Converts a color to the equivalent rgb representation."; } }
    public static string Name { get { return "Convert Color to RGB"; } }
  }

  public static class ConvertToAnonymousMethod
  {
    /// <summary>
    /// This is the reverse of ConvertToLambdaExpression; the pair is named Expand Lambda Expression
    /// and Compress to Lambda Expression, though both class names say ConvertTo.
    /// </summary>
    public static string ActionHintText { get { return "Expand Lambda"; } }
    public static string Description { get { return "Converts a lambda expression to an equivalent anonymous method."; } }
    public static string Name { get { return "Expand Lambda Expression"; } }
  }

  public static class ConvertToBuiltInType
  {
    /// <summary>
    /// ConvertToSystemType returns the same ActionHintText, so the hint alone cannot tell the two
    /// opposite conversions apart; Name and Description do.
    /// </summary>
    public static string ActionHintText { get { return "Convert Type"; } }
    public static string Description { get { return "Converts a system type to a similar built-in type."; } }
    public static string Name { get { return "Convert to Built-in Type"; } }
  }

  public static class ConvertToCreateSet
  {
    /// <summary>
    /// Name, ActionHintText and the class name all differ here: the Name is Decompose Initializer
    /// while the hint reads Convert to Create &amp; Set, and the Description's With-block is a
    /// Visual Basic construct.
    /// </summary>
    public static string ActionHintText { get { return "Convert to Create & Set"; } }
    public static string Description { get { return "Converts an object initializer to a default construction followed by a With-block containing property initialization."; } }
    public static string Name { get { return "Decompose Initializer"; } }
  }

  public static class ConvertToInitializer
  {
    public static string ActionHintText { get { return "Convert to Initializer"; } }
    /// <summary>
    /// ConvertToInitializer reverses ConvertToCreateSet, and here Name and ActionHintText agree.
    /// </summary>
    public static string Description { get { return "Converts a default constructor call immediately followed by object initialization into an object initializer."; } }
    public static string Name { get { return "Convert to Initializer"; } }
  }

  public static class ConvertToLambdaExpression
  {
    public static string ActionHintText { get { return "Convert to Lambda"; } }
    public static string Description { get { return "Converts an anonymous method to an equivalent lambda expression."; } }
    public static string Name { get { return "Compress to Lambda Expression"; } }
  }

  public static class ConvertToParallel
  {
    /// <summary>
    /// It shares the parallel theme of ExecuteStatementsInParallel and ExecuteStatementsInSerial
    /// but has no ActionHintText.
    /// </summary>
    public static string Description { get { return "Converts the code to run in parallel."; } }
    public static string Name { get { return "Convert to Parallel"; } }
  }

  public static class ConvertToPixels
  {
    public static string ActionHintText { get { return "ConvertToPixels"; } }
    /// <summary>
    /// ConvertToPixels and ConvertToPoints are mirror entries whose texts differ only in pixel
    /// versus point.
    /// </summary>
    public static string Description { get { return "Converts to the equivalent pixel amount."; } }
    public static string Name { get { return "Convert Length to Pixels"; } }
  }

  public static class ConvertToPoints
  {
    public static string ActionHintText { get { return "ConvertToPoints"; } }
    public static string Description { get { return "Converts to the equivalent point amount."; } }
    public static string Name { get { return "Convert Length to Points"; } }
  }

  public static class ConvertToSkin
  {
    public static string ActionHintText { get { return "ConvertToSkin"; } }
    public static string Description { get { return "Creates a skin based on the style, copying the styling and assigning a skinid to controls using the old class style."; } }
    public static string Name { get { return "Convert CSS Class to Skin"; } }
  }

  public static class ConvertToSystemType
  {
    public static string ActionHintText { get { return "Convert Type"; } }
    public static string Description { get { return "Converts a built-in type to a similar system type."; } }
    public static string Name { get { return "Convert to System Type"; } }
  }

  public static class CreateAutoImplementedProperty
  {
    public static string ActionHintText { get { return "Create Property"; } }
    /// <summary>
    /// CreateAutoImplementedProperty and its ConvertAll variant share ActionHintText and
    /// Description word for word; only Name's (convert all) suffix differs, so the hint or the
    /// description alone cannot tell them apart.
    /// </summary>
    public static string Description { get { return "Removes the backing store and converts this property to an Auto-implemented Property."; } }
    public static string Name { get { return "Convert to Auto-implemented Property"; } }
  }

  public static class CreateAutoImplementedPropertyConvertAll
  {
    public static string ActionHintText { get { return "Create Property"; } }
    public static string Description { get { return "Removes the backing store and converts this property to an Auto-implemented Property."; } }
    public static string Name { get { return "Convert to Auto-implemented Property (convert all)"; } }
  }

  public static class CreateBackingStore
  {
    public static string ActionHintText { get { return "Create Backing Store"; } }
    /// <summary>
    /// This is the reverse of CreateAutoImplementedProperty: it adds the backing store that the
    /// other removes.
    /// </summary>
    public static string Description { get { return "Converts an auto-implemented property to a conventional property with a backing store."; } }
    public static string Name { get { return "Create Backing Store"; } }
  }

  public static class CreateMultivariableDeclaration
  {
    public static string ActionHintText { get { return "Create declaration"; } }
    /// <summary>
    /// SplitMultivariableDeclaration performs the reverse split, one declaration per line.
    /// </summary>
    public static string Description { get { return "Converts the declarations into a single-line, multi-variable declaration."; } }
    public static string Name { get { return "Create Multi-variable Declaration"; } }
  }

  public static class CreateOverload
  {
    /// <summary>
    /// Besides Name and Description, this class holds a targeting caption and action text, plus the
    /// texts for choosing which parameters the overload keeps, including the array-initialization
    /// message.
    /// </summary>
    public static string ArrayNeedsInitialization { get { return "The array parameter needs to be initialized."; } }
    public static string CreateNewOverloadAtTarget { get { return "Create the new overload at the target location"; } }
    public static string Description { get { return "Creates an overloaded method similar to this one, with fewer parameters."; } }
    public static string Name { get { return "Create Overload"; } }
    /// <summary>
    /// It is built as Name plus -- Targeting; ExtractMethod, IntroduceConstant and
    /// PropertyToMethods use the same form, ExtractProperty uses a single hyphen, and
    /// IntroduceLocal's TargetingTitle is just its Name.
    /// </summary>
    public static string TargetingTitle { get { return "Create Overload -- Targeting"; } }
    public static string ToggleSelectedParameter { get { return "Include or exclude the selected parameter"; } }
  }

  public static class CreateWithStatement
  {
    /// <summary>
    /// CreateWithStatement and InlineWithStatement are opposites; SplitWithStatement below also
    /// works on the Visual Basic With statement.
    /// </summary>
    public static string Description { get { return "Creates With statement"; } }
    public static string Name { get { return "Create With Statement"; } }
  }

  public static class DeclareMethod
  {
    public static string Description { get { return "Generates a method for the method call with appropriate parameters."; } }
    /// <summary>
    /// This is a second Name and Description pair for the event-handler case; callers pick
    /// EventHandlerName or Name, since no single property makes the choice.
    /// </summary>
    public static string EventHandlerDescription { get { return "Generates an event handler method for the event the caret is on."; } }
    public static string EventHandlerName { get { return "Declare Event Handler"; } }
    public static string Name { get { return "Declare Method"; } }
  }

  public static class DecomposeParameter
  {
    public static string ActionHintText { get { return "Decompose Parameter"; } }
    /// <summary>
    /// This splits one parameter into several; IntroduceParameterObject goes the other way,
    /// gathering parameters into one object.
    /// </summary>
    public static string Description { get { return "Break a single parameter into multiples"; } }
    public static string Name { get { return "Decompose Parameter"; } }
  }

  public static class ExecuteStatementsInParallel
  {
    /// <summary>
    /// ExecuteStatementsInParallel and ExecuteStatementsInSerial are opposites; the serial one
    /// names Parallel.Invoke as the call its statements are taken out of.
    /// </summary>
    public static string Description { get { return "Converts the selected statements so that they execute in parallel."; } }
    public static string Name { get { return "Execute Statements in Parallel"; } }
  }

  public static class ExecuteStatementsInSerial
  {
    public static string Description { get { return "Moves the child statements out from a Parallel.Invoke call and executes them serial. "; } }
    public static string Name { get { return "Execute Statements in Serial"; } }
  }

  public static class ExitMethodContract
  {
    /// <summary>
    /// Paired with ThrowExceptionsContract: both add null-parameter guards, this one by returning
    /// and that one by throwing.
    /// </summary>
    public static string Description { get { return "Adds guard clauses that exit the method when a parameter is null."; } }
    public static string Name { get { return "Exit Method"; } }
  }

  public static class ExpandTernaryExpression
  {
    public static string ActionHintText { get { return "Expand Ternary"; } }
    public static string Description { get { return "Expands active ternary expression to the if statement."; } }
    public static string Name { get { return "Expand Ternary Expression"; } }
  }

  public static class ExpandAccessors
  {
    /// <summary>
    /// This mirrors CollapseAccessors, with Expand in every text.
    /// </summary>
    public static string Description { get { return "Expands single-line getter or setter code onto multiple lines."; } }
    public static string Name { get { return "Expand Accessors"; } }
    public static string NameMulti { get { return "Expand Accessors"; } }
    public static string NameSingle { get { return "Expand Accessor"; } }
  }

  public static class ExpandAssignment
  {
    public static string Description { get { return "Expands a assignment to assignment in short form."; } }
    public static string Name { get { return "Expand Assignment"; } }
  }

  public static class ExpandGetter
  {
    public static string Description { get { return "Expands single-line getter code onto multiple lines."; } }
    public static string Name { get { return "Expand Getter"; } }
  }

  public static class ExpandSetter
  {
    public static string Description { get { return "Expands single-line setter code onto multiple lines."; } }
    public static string Name { get { return "Expand Setter"; } }
  }

  public static class ExtactXMLLiteralsToResource
  {
    public static string ActionHintText { get { return "Extract XML Literals"; } }
    public static string Description { get { return "Extracts this XML literal to a resource file."; } }
    public static string Name { get { return "Extract XML Literal to Resource"; } }
  }

  public static class ExtractContentPlaceHolder
  {
    /// <summary>
    /// ActionHintText and Name are the same literal; the angle-bracketed tag names in the
    /// Description are plain characters.
    /// </summary>
    public static string ActionHintText { get { return "Extract ContentPlaceHolder"; } }
    public static string Description { get { return "Moves the selected content from a .master page to a new .aspx file, placing it inside <asp:content> tags, and inserts a new <asp:contentplaceholder> tag at the extraction point inside the master page"; } }
    public static string Name { get { return "Extract ContentPlaceHolder"; } }
  }

  public static class ExtractContentPlaceHolderMaster
  {
    public static string ActionHintText { get { return "Extract ContentPlaceHolder (and create master page)"; } }
    /// <summary>
    /// This works the other way round from ExtractContentPlaceHolder: the selection stays in the
    /// page and what lies outside it moves to a new master page; the asterisks around outside are
    /// part of the string.
    /// </summary>
    public static string Description { get { return "Moves the content that is *outside* of the selection (in the active .aspx page) to a new master page, inserting a <asp:contentplaceholder> tag to reference the extracted content, and then wraps the selection in the aspx page with <asp:content> tags and adds a MasterPageFile attribute to link to the new master page."; } }
    public static string Name { get { return "Extract ContentPlaceHolder (and create master page)"; } }
  }

  public static class ExtractFunction
  {
    /// <summary>
    /// Unlike ExtractMethod, the new code is declared within the enclosing namespace or outside it,
    /// rather than in the current type.
    /// </summary>
    public static string Description { get { return "Creates a new function within the enclosing namespace (or outside) from the selected code block. The selection is replaced with appropriate calling code to invoke the newly-declared function."; } }
    public static string Name { get { return "Extract Function"; } }
  }

  public static class ExtractInterface
  {
    public static string Description { get { return "Generates a new interface from the public members of this class."; } }
    public static string Name { get { return "Extract Interface"; } }
  }

  public static class ExtractMethod
  {
    /// <summary>
    /// Count, Input, Output, Parameter, Reference and Return value are short labels, not sentences,
    /// and carry no punctuation.
    /// </summary>
    public static string Count { get { return "Count"; } }
    public static string DeclareAtTarget { get { return "Declare the method at the target location"; } }
    public static string Description { get { return "Creates a new method from the selected code block. The selection is replaced with appropriate calling code to invoke the newly-declared method."; } }
    public static string Input { get { return "Input"; } }
    public static string Name { get { return "Extract Method"; } }
    public static string Output { get { return "Output"; } }
    public static string Parameter { get { return "Parameter"; } }
    public static string ReferenceValue { get { return "Reference"; } }
    public static string ReturnValue { get { return "Return value"; } }
    /// <summary>
    /// SmartPasteEntry is Name plus Refactoring, while SmartPasteHint equals Name; IntroduceLocal
    /// builds its smart-paste pair the same way.
    /// </summary>
    public static string SmartPasteEntry { get { return "Extract Method Refactoring"; } }
    public static string SmartPasteHint { get { return "Extract Method"; } }
    public static string TargetingTitle { get { return "Extract Method -- Targeting"; } }
  }

  public static class ExtractMethodToType
  {
    public static string Description { get { return "Extracts the selected code into a new method of another type."; } }
    public static string DescriptionForStatic { get { return "Extracts the selected code into a new static method of another type."; } }
    /// <summary>
    /// DisplayName and Name return the same literal.
    /// </summary>
    public static string DisplayName { get { return "Extract Method to Type"; } }
    public static string Name { get { return "Extract Method to Type"; } }
    /// <summary>
    /// This is a template with one placeholder: formatting it with Helpers gives Extract Method to
    /// Helpers, and formatting it with no arguments throws FormatException.
    /// </summary>
    public static string NameTo { get { return "Extract Method to {0}"; } }
    /// <summary>
    /// This template has two placeholders: formatting with Helpers and settings gives Helpers
    /// (through settings); with only one argument String.Format throws FormatException, and
    /// arguments beyond {1} are ignored.
    /// </summary>
    public static string SubMenuItem { get { return "{0} (through {1})"; } }
    /// <summary>
    /// This template has one placeholder: formatting with Helpers gives Helpers (static), the
    /// static counterpart of SubMenuItem.
    /// </summary>
    public static string SubMenuItemForStatic { get { return "{0} (static)"; } }
    /// <summary>
    /// This is the same literal as ExtractMethod.TargetingTitle, so both refactorings show the same
    /// targeting title.
    /// </summary>
    public static string TargetingTitle { get { return "Extract Method -- Targeting"; } }
  }

  public static class ExtractProperty
  {
    public static string DeclareAtTarget { get { return "Declare the property at the target location"; } }
    /// <summary>
    /// ExtractProperty has the same targeting texts as ExtractMethod, DeclareAtTarget and
    /// TargetingTitle, but no smart-paste texts.
    /// </summary>
    public static string Description { get { return "Creates a new property from the selected code block. The selection is replaced with appropriate code to reference the newly-declared property."; } }
    public static string Name { get { return "Extract Property"; } }
    public static string TargetingTitle { get { return "Extract Property - Targeting"; } }
  }

  public static class ExtractScript
  {
    public static string Description { get { return "Extracts Java script code to external file."; } }
    public static string Name { get { return "Extract Script"; } }
  }

  public static class ExtractStringToResource
  {
    public static string ActionHintText { get { return "Extract String"; } }
    /// <summary>
    /// ExtractStringToResource and its ReplaceAll variant differ only in Name's (replace all)
    /// suffix; ActionHintText and Description are identical.
    /// </summary>
    public static string Description { get { return "Extracts the string at the caret into a resource file."; } }
    public static string Name { get { return "Extract String to Resource"; } }
  }

  public static class ExtractStringToResourceReplaceAll
  {
    public static string ActionHintText { get { return "Extract String"; } }
    public static string Description { get { return "Extracts the string at the caret into a resource file."; } }
    public static string Name { get { return "Extract String to Resource (replace all)"; } }
  }

  public static class ExtractStyleID
  {
    public static string Description { get { return "Converts an inline style to a named id style."; } }
    public static string Name { get { return "Extract Style (id)"; } }
  }

  public static class ExtractToUserControl
  {
    public static string Description { get { return "Creates a UserControl for the selected block including content and dependent code."; } }
    public static string Name { get { return "Extract UserControl"; } }
  }

  public static class ExtractToXamlResource
  {
    public static string ActionHintText { get { return "Extract to XAML Resource"; } }
    /// <summary>
    /// CreateNewFile and CreateNewFileDescription describe the choice of a new resource dictionary;
    /// UseExistsFile is the description for the other choice, an existing one.
    /// </summary>
    public static string CreateNewFile { get { return "Create a new resource dictionary"; } }
    public static string CreateNewFileDescription { get { return "Creates a new resource dictionary file and moves the resource into it."; } }
    public static string Description { get { return "Extract string to XAML resource file"; } }
    public static string Name { get { return "Extract to XAML Resource"; } }
    /// <summary>
    /// PrefixSymbol and PrefixWord are fragments rather than sentences, an underscore and a single
    /// word with no surrounding spaces, so any separator between them must come from where they are
    /// joined.
    /// </summary>
    public static string PrefixSymbol { get { return "_"; } }
    public static string PrefixWord { get { return "Resource"; } }
    public static string UseExistsFile { get { return "Moves the resource into this existing resource dictionary."; } }
  }

  public static class ExtractToXamlResourceReplaceAll
  {
    /// <summary>
    /// Unlike the other replace-all variants, this one has its own Description and no
    /// ActionHintText.
    /// </summary>
    public static string Description { get { return "Extract all strings to XAML resource file"; } }
    public static string Name { get { return "Extract to XAML Resource (replace all)"; } }
  }

  public static class ExtractToXamlTemplate
  {
    public static string Description { get { return "Extracts the selected XAML into a template resource."; } }
    public static string Name { get { return "Extract to XAML Template"; } }
  }

  public static class FlattenConditional
  {
    public static string Description { get { return "Inverts the conditional and exits early, so that the code it held no longer needs to be nested."; } }
    public static string Name { get { return "Flatten Conditional"; } }
  }

  public static class ForEachToFor
  {
    /// <summary>
    /// The embedded newline splits the text into a one-line summary and a separate caution
    /// paragraph wherever the text is shown as is.
    /// </summary>
    public static string Description { get { return "Converts ForEach loop to standard For loop.\nCaution -- In rare cases this refactoring may change a program's external behavior if the IEnumerator implementation includes important side effects, or if any of the IEnumerator members behave in a non-standard manner."; } }
    public static string Name { get { return "ForEach to For"; } }
  }

  public static class ForToForEach
  {
    /// <summary>
    /// ForToForEach is the reverse conversion and carries no caution.
    /// </summary>
    public static string Description { get { return "Converts active For loop to ForEach loop."; } }
    public static string Name { get { return "For to ForEach"; } }
  }

  public static class InitializeConditionally
  {
    public static string ActionHintText { get { return "Initialize Conditionally"; } }
    public static string Description { get { return "Moves the initialization to an else block of the subsequent conditional expression."; } }
    public static string Name { get { return "Initialize Conditionally"; } }
  }

  public static class InlineAlias
  {
    /// <summary>
    /// This is the reverse of IntroduceAlias, which creates the alias this one inlines.
    /// </summary>
    public static string Description { get { return "Replaces all references to a type or namespace alias with the full name that it aliases."; } }
    public static string Name { get { return "Inline Alias"; } }
  }

  public static class InlineConstant
  {
    public static string Description { get { return "Replaces constant reference to the constant value. Removes  private constant declaration if there are no more references."; } }
    public static string Name { get { return "Inline Constant"; } }
  }

  public static class InlineFormatItem
  {
    public static string ActionHintText { get { return "Inline Format Item"; } }
    /// <summary>
    /// The {0} and {1} here are literal text, so this string must not be used as a format string:
    /// String.Format with it and no arguments throws FormatException.
    /// </summary>
    public static string Description { get { return "Inlines an existing String.Format argument into the text string, replacing the format item (e.g., \"{0}\", \"{1}\", etc.) , and creating a concatenated string if necessary. This refactoring will remove the call to String.Format if this is the last remaining argument."; } }
    public static string Name { get { return "Inline Format Item"; } }
  }

  public static class InlineRecentAssignment
  {
    public static string ActionHintText { get { return "Inline Assignment"; } }
    public static string Description { get { return "Replaces the identifier with its most-recent assignment (prior to the statement at the caret)."; } }
    public static string Name { get { return "Inline Recent Assignment"; } }
  }

  public static class InlineResult
  {
    public static string Description { get { return "Temp assignments immediately before the return statement are replaced with a return statement that returns the value on the right side of the assignment statement."; } }
    public static string Name { get { return "Inline Result"; } }
  }

  public static class InlineTemp
  {
    /// <summary>
    /// InlineTemp and ReplaceTempWithQuery both remove a local; this one uses its initial value,
    /// the other a new extracted method.
    /// </summary>
    public static string Description { get { return "Replaces all references to this local with its initial value."; } }
    public static string Name { get { return "Inline Temp"; } }
  }

  public static class InlineWithStatement
  {
    public static string Description { get { return "Inlines With statement."; } }
    public static string Name { get { return "Inline With Statement"; } }
  }

  public static class IntroduceAlias
  {
    public static string ActionHintText { get { return "Introduce Alias"; } }
    /// <summary>
    /// IntroduceAlias alone adds NamespaceAliasHintText and TypeAliasHintText for the two kinds of
    /// alias; IntroduceAliasReplaceAll shares its ActionHintText and Description but has neither.
    /// </summary>
    public static string Description { get { return "Introduces a new file-scoped alias for the current type or namespace name and replaces it with the newly-created alias."; } }
    public static string Name { get { return "Introduce Alias"; } }
    public static string NamespaceAliasHintText { get { return "Introduces an alias for the namespace of this reference."; } }
    public static string TypeAliasHintText { get { return "Introduces an alias for the type of this reference."; } }
  }

  public static class IntroduceAliasReplaceAll
  {
    public static string ActionHintText { get { return "Introduce Alias"; } }
    public static string Description { get { return "Introduces a new file-scoped alias for the current type or namespace name and replaces it with the newly-created alias."; } }
    public static string Name { get { return "Introduce Alias (replace all)"; } }
  }

  public static class IntroduceConstant
  {
    /// <summary>
    /// IntroduceConstant carries targeting texts while IntroduceConstantLocal carries an
    /// ActionHintText; the two share the same Description word for word.
    /// </summary>
    public static string Description { get { return "Declares a new constant initialized to the value of the string or number under the caret."; } }
    public static string IntroduceConstantAtTargetLocation { get { return "Introduce the constant at the target location"; } }
    public static string Name { get { return "Introduce Constant"; } }
    public static string TargetingTitle { get { return "Introduce Constant -- Targeting"; } }
  }

  public static class IntroduceConstantLocal
  {
    public static string ActionHintText { get { return "Introduce Constant (local)"; } }
    public static string Description { get { return "Declares a new constant initialized to the value of the string or number under the caret."; } }
    public static string Name { get { return "Introduce Constant (local)"; } }
  }

  public static class IntroduceSetterGuardClause
  {
    public static string ActionHintText { get { return "Introduce Guard Clause"; } }
    public static string Description { get { return "Introduces a value changed check at the start of a property setter, exiting early if the value matches the backing store."; } }
    public static string Name { get { return "Introduce Setter Guard Clause"; } }
  }

  public static class IntroduceFormatItem
  {
    public static string ActionHintText { get { return "Introduce Format Item"; } }
    /// <summary>
    /// Like InlineFormatItem's Description, this one holds a literal {0} and {1} and must not be
    /// passed to String.Format as a format string; its embedded newline also breaks the text before
    /// etc.
    /// </summary>
    public static string Description { get { return "Introduces a new format item to the string (e.g., \"{0}\", \"{1}\", \netc.) which represents the selected text, and if necessary creates a new String.Format call to surround the string. The selected text is moved out to become an argument to String.Format."; } }
    public static string Name { get { return "Introduce Format Item"; } }
  }

  public static class IntroduceLocal
  {
    /// <summary>
    /// IntroduceLocal holds targeting and smart-paste texts in the same layout as ExtractMethod;
    /// IntroduceLocalReplaceAll below has none of them.
    /// </summary>
    public static string DeclareAtTarget { get { return "Declare the local at the target location"; } }
    public static string Description { get { return "Creates new local variable initialized with the selected expression. Replaces the selection with a reference to the newly-declared local variable."; } }
    public static string Name { get { return "Introduce Local"; } }
    public static string SmartPasteEntry { get { return "Introduce Local Refactoring"; } }
    public static string SmartPasteHint { get { return "Introduce Local"; } }
    /// <summary>
    /// Unlike most TargetingTitle texts, this one has no Targeting suffix and equals Name.
    /// </summary>
    public static string TargetingTitle { get { return "Introduce Local"; } }
  }

  public static class IntroduceLocalReplaceAll
  {
    public static string Description { get { return "Creates new local variable initialized with the selected expression. Replaces all occurences of the expression inside this code block with a reference to the newly-declared local variable."; } }
    /// <summary>
    /// HintCaption returns the same literal as Name, and the class has no ActionHintText.
    /// </summary>
    public static string HintCaption { get { return "Introduce Local (replace all)"; } }
    public static string Name { get { return "Introduce Local (replace all)"; } }
  }

  public static class IntroduceParameterObject
  {
    public static string ActionHintText { get { return "Introduce Object"; } }
    public static string Description { get { return "Consolidates selected parameters into single object."; } }
    public static string Name { get { return "Introduce Parameter Object"; } }
  }

  public static class IntroduceResultVariable
  {
    public static string ActionHintText { get { return "Introduce Variable"; } }
    public static string Description { get { return "Introduces a result variable."; } }
    public static string Name { get { return "Introduce Result Variable"; } }
  }

  public static class LineUpArguments
  {
    public static string Description { get { return "Moves the arguments of this call up so they all exist on the same line."; } }
    public static string Name { get { return "Line-up Arguments"; } }
  }

  public static class LockToTryFinally
  {
    /// <summary>
    /// LockToTryFinally and UsingToTryFinally are the two Try/Finally conversions; each has only
    /// Name and Description.
    /// </summary>
    public static string Description { get { return "Converts Lock to Try/Finally"; } }
    public static string Name { get { return "Lock to Try/Finally"; } }
  }

  public static class MakeExplicit
  {
    /// <summary>
    /// MakeExplicit, MakeExplicitAndNameAnonymousType and MakeImplicit belong together, and
    /// MakeImplicit reverses MakeExplicit.
    /// </summary>
    public static string Description { get { return "Converts the implicitly-typed local variable to a variable with an explicit type."; } }
    public static string Name { get { return "Make Explicit"; } }
  }

  public static class MakeExplicitAndNameAnonymousType
  {
    /// <summary>
    /// This is the same literal as MakeExplicit.Name, so the action hint of this combined
    /// refactoring reads like plain Make Explicit; only Name and Description mark the extra
    /// anonymous-type step.
    /// </summary>
    public static string ActionHintText { get { return "Make Explicit"; } }
    public static string Description { get { return "Converts the implicitly-typed local variable to a variable with an explicit type, creates a named type to represent the expression on the right, and replaces the anonymous type with a newly-declared type. Other anonymous types in the current project having the same shape will also be replaced by the new type."; } }
    public static string Name { get { return "Make Explicit (and Name Anonymous Type)"; } }
  }

  public static class MakeExtensionMethod
  {
    /// <summary>
    /// This template has one placeholder: formatting with StringTools gives Create new class
    /// StringTools.
    /// </summary>
    public static string CreateNew { get { return "Create new class {0}"; } }
    public static string Description { get { return "Converts this static method into an extension method of its first parameter's type."; } }
    public static string Name { get { return "Make Extension"; } }
    /// <summary>
    /// This template has two placeholders joined by a dot: formatting with StringTools and Trim
    /// gives Move to StringTools.Trim; supply both, or String.Format throws FormatException.
    /// </summary>
    public static string UseClass { get { return "Move to {0}.{1}"; } }
  }

  public static class MakeIdUnique
  {
    public static string ActionHintText { get { return "MakeIdUnique"; } }
    /// <summary>
    /// The apostrophe is the typographic right single quote, not ASCII, so the source file's
    /// encoding must keep it intact.
    /// </summary>
    public static string Description { get { return "Makes an ID unique. Available on tags with IDs that conflict with another tag’s ID."; } }
    public static string Name { get { return "Make ID Unique"; } }
  }

  public static class MakeImplicit
  {
    public static string Description { get { return "Converts an explicitly-typed variable declaration to an implicit one."; } }
    public static string Name { get { return "Make Implicit"; } }
  }

  public static class MakeMemberStatic
  {
    /// <summary>
    /// Each text has a VB twin that uses Shared, Visual Basic's keyword for static; callers choose
    /// the VB or the plain property, since nothing here picks by language.
    /// </summary>
    public static string ActionHintText { get { return "Make Method Static"; } }
    public static string ActionHintTextVB { get { return "Make Method Shared"; } }
    public static string Description { get { return "Makes method static and replaces all references accordingly."; } }
    public static string DescriptionVB { get { return "Makes method shared and replaces all references accordingly."; } }
    public static string Name { get { return "Make Member Static"; } }
    public static string NameVB { get { return "Make Member Shared"; } }
  }

  public static class MakeMemberNonStatic
  {
    public static string ActionHintText { get { return "Make Member Non-static"; } }
    /// <summary>
    /// ActionHintTextVB, NameVB and their plain twins return identical literals; only DescriptionVB
    /// changes static to shared.
    /// </summary>
    public static string ActionHintTextVB { get { return "Make Member Non-static"; } }
    public static string Description { get { return "Makes this static member an instance member."; } }
    public static string DescriptionVB { get { return "Makes this shared member an instance member."; } }
    public static string Name { get { return "Make Member Non-static"; } }
    public static string NameVB { get { return "Make Member Non-static"; } }
  }

  public static class MethodToProperty
  {
    /// <summary>
    /// This goes in the reverse direction of PropertyToMethods, PropertyGetterToMethod and
    /// PropertySetterToMethod.
    /// </summary>
    public static string Description { get { return "Converts this method to a property."; } }
    public static string Name { get { return "Method to Property"; } }
  }

  public static class MoveDeclarationNearReference
  {
    public static string ActionHintText { get { return "Move Declaration"; } }
    /// <summary>
    /// MoveDeclarationNearReference and WidenScope move a declaration in opposite directions,
    /// toward its first use or out of the current block.
    /// </summary>
    public static string Description { get { return "Moves the declaration statement for a local variable near the first reference of that variable."; } }
    public static string Name { get { return "Move Declaration Near Reference"; } }
  }

  public static class MoveInitializationToDeclaration
  {
    public static string ActionHintText { get { return "Move Initialization"; } }
    public static string Description { get { return "Combines a local variable's declaration with its first initialization."; } }
    public static string Name { get { return "Move Initialization to Declaration"; } }
  }

  public static class MoveMethodToSourceFile
  {
    public static string ActionHintText { get { return "Move Method"; } }
    /// <summary>
    /// This class, UseConst and UseTypedef describe header, macro and typedef constructs of C and
    /// C++ rather than C# or Visual Basic.
    /// </summary>
    public static string Description { get { return "Moves this method's implementation to the corresponding source file, leaving only a method declaration in the header file."; } }
    public static string Name { get { return "Move Method to Source File"; } }
  }

  public static class MoveStyleToCss
  {
    public static string ActionHintText { get { return "Move Style Attributes to CSS"; } }
    /// <summary>
    /// Description applies to the active control and DescriptionAll to every style attribute of the
    /// tag; Name and ActionHintText are the same literal.
    /// </summary>
    public static string Description { get { return "Moves styling attributes from the active control to a new CSS class and applies the class to the control."; } }
    public static string DescriptionAll { get { return "Moves all the style attributes of this tag into a CSS class."; } }
    public static string Name { get { return "Move Style Attributes to CSS"; } }
  }

  public static class MoveTypeToNamespace
  {
    public static string ActionHintText { get { return "Move to Namespace"; } }
    public static string Description { get { return "Allows to relocate a type to a different namespace and update all references."; } }
    public static string Name { get { return "Move Type to Namespace"; } }
  }

  public static class MoveTypeToFile
  {
    public static string ActionHintText { get { return "Move Type to File"; } }
    /// <summary>
    /// The embedded newline breaks the sentence between same and name wherever the text is shown as
    /// is.
    /// </summary>
    public static string Description { get { return "Moves this type declaration to a separate file with the same \nname as the class."; } }
    public static string Name { get { return "Move Type to File"; } }
  }

  public static class NameAnonymousType
  {
    public static string ActionHintText { get { return "Name Anonymous Type"; } }
    /// <summary>
    /// This Description is the second half of MakeExplicitAndNameAnonymousType's Description, word
    /// for word apart from the capital R.
    /// </summary>
    public static string Description { get { return "Replaces the anonymous type with a newly-declared type. Other anonymous types in the current project having the same shape will also be replaced by the new type."; } }
    public static string Name { get { return "Name Anonymous Type"; } }
  }

  public static class OptimizeReferences
  {
    public static string ActionHintText { get { return "Optimize References"; } }
    /// <summary>
    /// Name speaks of namespace references while Description says usings; both refer to the using
    /// directives of a file.
    /// </summary>
    public static string Description { get { return "Optimizes list of usings"; } }
    public static string Name { get { return "Optimize Namespace References"; } }
  }

  public static class PromoteToParameter
  {
    public static string Description { get { return "Removes the local or field and adds a parameter of its type to the method, passing its value from the callers."; } }
    public static string Name { get { return "Promote to Parameter"; } }
  }

  public static class PropertyGetterToMethod
  {
    /// <summary>
    /// PropertyGetterToMethod and PropertySetterToMethod each convert one accessor, whereas
    /// PropertyToMethods converts both.
    /// </summary>
    public static string Description { get { return "Converts the getter of this property into a method."; } }
    public static string Name { get { return "Property Getter to Method"; } }
  }

  public static class PropertySetterToMethod
  {
    public static string Description { get { return "Converts the setter of this property into a method."; } }
    public static string Name { get { return "Property Setter to Method"; } }
  }

  public static class PropertyToMethods
  {
    /// <summary>
    /// DeclareAtTargetLocation is plural because this refactoring declares two methods, a getter
    /// function and a setter method.
    /// </summary>
    public static string DeclareAtTargetLocation { get { return "Declare the methods at the target location"; } }
    public static string Description { get { return "Converts this property into two methods, creating a new function for the getter, and a new method for the setter."; } }
    public static string Name { get { return "Property to Method(s)"; } }
    public static string TargetingTitle { get { return "Property to Method(s) -- Targeting"; } }
  }

  public static class ReduceVisibility
  {
    public static string ActionHintText { get { return "Reduce Visibility"; } }
    public static string Description { get { return "Reduces the visibility of a method or property to match the highest calling visibility."; } }
    public static string Name { get { return "Reduce Visibility"; } }
  }

  public static class RemoveAssignmentsToParameters
  {
    public static string ActionHintText { get { return "Remove Assignments to Parameter"; } }
    public static string Description { get { return "Removes assignments to value parameters, declaring a new local at the first assignment."; } }
    public static string Name { get { return "Remove Assignments to Parameter"; } }
  }

  public static class RemoveAttribute
  {
    public static string Description { get { return "Removes the attribute."; } }
    public static string Name { get { return "Remove Attribute"; } }
  }

  public static class RemoveUnusedParameter
  {
    public static string ActionHintText { get { return "Remove Parameter(s)"; } }
    /// <summary>
    /// ActionHintText allows one or more parameters, while Name is singular.
    /// </summary>
    public static string Description { get { return "Removes unused parameters."; } }
    public static string Name { get { return "Remove Parameter"; } }
  }

  public static class RemoveEmptyEventHandler
  {
    public static string ActionHintText { get { return "Remove Handler"; } }
    public static string Description { get { return "Removes active event handler."; } }
    public static string Name { get { return "Remove Event Handler"; } }
  }

  public static class RemoveEndTag
  {
    public static string Description { get { return "Removes the end tag."; } }
    public static string Name { get { return "Remove End Tag"; } }
  }

  public static class RemoveRedundantAssignment
  {
    public static string ActionHintText { get { return "Remove Assignment"; } }
    public static string Description { get { return "Removes redundant initialization of a variable."; } }
    public static string Name { get { return "Remove Redundant Assignment"; } }
  }

  public static class RemoveRedundantBlockDelimiters
  {
    public static string ActionHintText { get { return "Remove Block Delimiters"; } }
    /// <summary>
    /// RemoveRedundantBlockDelimiters is the reverse of AddBlockDelimiters and has an
    /// ActionHintText that the other lacks.
    /// </summary>
    public static string Description { get { return "Removes these extra block delimiters."; } }
    public static string Name { get { return "Remove Redundant Block Delimiters"; } }
  }

  public static class RemoveRedundantConditional
  {
    public static string Description { get { return "Removes a conditional whose condition is always true, leaving the code it holds."; } }
    public static string Name { get { return "Remove Redundant Conditional"; } }
  }

  public static class RemoveRedundantElse
  {
    /// <summary>
    /// FlattenConditional inverts a conditional to make an early exit, while this one removes an
    /// else that follows an if which already always leaves the block.
    /// </summary>
    public static string Description { get { return "Removes an else whose if always leaves the block, moving the else's code after the conditional."; } }
    public static string Name { get { return "Remove Redundant Else"; } }
  }

  public static class RemoveTag
  {
    public static string ActionHintText { get { return "Remove Tag"; } }
    /// <summary>
    /// This is the reverse of SurroundWithTag: it removes a tag pair, where that one adds one.
    /// </summary>
    public static string Description { get { return "Removes a tag pair while preserving inner content."; } }
    public static string Name { get { return "Remove Tag"; } }
  }

  public static class RemoveTypeQualifier
  {
    public static string ActionHintText { get { return "Remove Qualifier"; } }
    /// <summary>
    /// RemoveTypeQualifier and RemoveTypeQualifierRemoveAll differ only in Name's (remove all)
    /// suffix.
    /// </summary>
    public static string Description { get { return "Removes redundant type qualifier"; } }
    public static string Name { get { return "Remove Type Qualifier"; } }
  }

  public static class RemoveTypeQualifierRemoveAll
  {
    public static string ActionHintText { get { return "Remove Qualifier"; } }
    public static string Description { get { return "Removes redundant type qualifier"; } }
    public static string Name { get { return "Remove Type Qualifier (remove all)"; } }
  }

  public static class Rename
  {
    /// <summary>
    /// Rename and SymbolicRename both return the Name Rename, and only their Descriptions differ,
    /// so by Name alone the two cannot be told apart.
    /// </summary>
    public static string Description { get { return "Renames the current element and updates references to it."; } }
    public static string Name { get { return "Rename"; } }
  }

  public static class RenameFileToMatchType
  {
    public static string ActionHintText { get { return "Rename File"; } }
    /// <summary>
    /// RenameFileToMatchType and RenameTypeToMatchFile work in opposite directions between a type
    /// and its file name.
    /// </summary>
    public static string Description { get { return "Renames the file and updates the project appropriately."; } }
    public static string Name { get { return "Rename File to Match Type"; } }
  }

  public static class RenameLocal
  {
    public static string Description { get { return "Renames the local and every reference to it."; } }
    public static string Name { get { return "Rename Local"; } }
  }

  public static class RenameStyle
  {
    /// <summary>
    /// RenameStyle has no Name; MenuCaption and HintCaption return the same literal, and the two
    /// Descriptions split the qualified case, a CSS class, from the universal case, a rule over
    /// tags.
    /// </summary>
    public static string DescriptionQualified { get { return "Renames the CSS class and every reference to it."; } }
    public static string DescriptionUniversal { get { return "Renames the CSS rule and every tag it applies to."; } }
    public static string HintCaption { get { return "Rename Style"; } }
    public static string HintText { get { return "Renames the style and every reference to it."; } }
    public static string MenuCaption { get { return "Rename Style"; } }
  }

  public static class RenameStyleAll
  {
    /// <summary>
    /// RenameStyleAll and RenameStyleProject differ only in scope, all referenced files versus
    /// project files, in both Name and Description.
    /// </summary>
    public static string Description { get { return "Renames the active CSS style and its references in all referenced files."; } }
    public static string Name { get { return "Rename Style (in all referenced files)"; } }
  }

  public static class RenameStyleProject
  {
    public static string Description { get { return "Renames the active CSS style and its references in project files."; } }
    public static string Name { get { return "Rename Style (in project files)"; } }
  }

  public static class RenameTypeToMatchFile
  {
    public static string ActionHintText { get { return "Rename Type"; } }
    public static string Description { get { return "Renames the type according to a source file name."; } }
    public static string Name { get { return "Rename Type to Match File"; } }
  }

  public static class ReorderAttributes
  {
    public static string ActionHintText { get { return "ReorderAttributes"; } }
    public static string Description { get { return "Rearranges the order of attributes for the active tag."; } }
    public static string Name { get { return "Reorder Attributes"; } }
  }

  public static class ReorderParameters
  {
    public static string Description { get { return "Reorders parameters in the current method, and then updates calling code to reflect the new order."; } }
    /// <summary>
    /// MoveParameterLeft and MoveParameterRight are the texts of the two reordering steps.
    /// </summary>
    public static string MoveParameterLeft { get { return "Move the parameter left"; } }
    public static string MoveParameterRight { get { return "Move the parameter right"; } }
    public static string Name { get { return "Reorder Parameters"; } }
  }

  public static class ReplaceNestedConditional
  {
    /// <summary>
    /// ReplaceNestedConditional rewrites an if nested in an else as an else-if; ReverseConditional
    /// below swaps the two blocks instead.
    /// </summary>
    public static string Description { get { return "Replaces a conditional nested in an else with an else-if."; } }
    public static string Name { get { return "Replace Nested Conditional with Else-If"; } }
  }

  public static class ReplaceTempWithQuery
  {
    /// <summary>
    /// The Enter and Escape named here are only words in a string; editing them changes the text
    /// that is shown, not the keys that the targeting step handles.
    /// </summary>
    public static string BigHintText { get { return "Select a target location and press Enter to create a new query, or press Escape to cancel."; } }
    /// <summary>
    /// One target-location text serves a method query and the next a property query.
    /// </summary>
    public static string DeclarateMethodAtTargetLocation { get { return "Declare the method at the target location"; } }
    public static string DeclaratePropertyAtTargetLocation { get { return "Declare the property at the target location"; } }
    public static string Description { get { return "Replaces each reference to this local variable with a call to an extracted method, which returns the initial value assigned to this local."; } }
    public static string Name { get { return "Replace Temp with Query"; } }
  }

  public static class ReplaceWithConstant
  {
    public static string Description { get { return "Replaces this expression with a constant."; } }
    public static string Name { get { return "Replace with Constant"; } }
  }

  public static class ReplaceWithLocal
  {
    /// <summary>
    /// ReplaceWithLocal reuses a local that was already assigned the value, whereas IntroduceLocal
    /// declares a new one.
    /// </summary>
    public static string Description { get { return "Replaces the selected expression with a reference to a local variable which was previously assigned this value."; } }
    public static string Name { get { return "Replace with Local"; } }
  }

  public static class ReplaceWithAlias
  {
    public static string ActionHintText { get { return "Replace with Alias"; } }
    /// <summary>
    /// ReplaceWithAlias uses an existing alias, whereas IntroduceAlias creates a new one.
    /// </summary>
    public static string Description { get { return "Replaces the type at the caret position with an existing type alias."; } }
    public static string Name { get { return "Replace with Alias"; } }
  }

  public static class ReplaceWithXamlResource
  {
    public static string ActionHintText { get { return "Replace with XAML Resource"; } }
    public static string Description { get { return "Replace this text with existing xaml resource"; } }
    public static string Name { get { return "Replace with XAML Resource"; } }
    /// <summary>
    /// This template has two placeholders: formatting with AppTitle and Strings.xaml gives Use
    /// AppTitle from Strings.xaml; both arguments are needed, or String.Format throws
    /// FormatException.
    /// </summary>
    public static string UseKeyFrom { get { return "Use {0} from {1}"; } }
  }

  public static class ReverseConditional
  {
    public static string Description { get { return "Inverts the condition and swaps the if and else blocks."; } }
    public static string Name { get { return "Reverse Conditional"; } }
  }

  public static class SafeRename
  {
    /// <summary>
    /// SafeRename's Description limits it to non-private methods and properties, unlike Rename and
    /// RenameLocal.
    /// </summary>
    public static string Description { get { return "Safe rename non-private methods and properties"; } }
    public static string Name { get { return "Safe Rename"; } }
  }

  public static class SetCssClass
  {
    public static string ActionHintText { get { return "SetCssStyle"; } }
    public static string Description { get { return "Adds CssClass attribute to selected controls."; } }
    public static string Name { get { return "Set CssClass"; } }
  }

  /// <summary>
  /// The captions of a shortcut hint's table, as the localization gives them.
  /// </summary>
  public static class ShortCutHint
  {
    /// <summary>
    /// The full namespace is needed: inside this class, an unqualified ShortCutHint.Behavior would
    /// bind to this property itself and recurse until the stack overflows. Each getter reads the
    /// localized value on every call, and nothing is cached.
    /// </summary>
    public static string Behavior { get { return DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Behavior; } }
    public static string Key { get { return DevExpress.ZenmeRix.Localization.UI.ShortCutHint.Key; } }
    public static string OrText { get { return DevExpress.ZenmeRix.Localization.UI.ShortCutHint.OrText; } }
    public static string UndefinedText { get { return DevExpress.ZenmeRix.Localization.UI.ShortCutHint.UndefinedText; } }
  }

  public static class SimplifyConditional
  {
    /// <summary>
    /// ActionHintText says Simplify Conditional while Name says Simplify Expression; the
    /// Description matches the Name.
    /// </summary>
    public static string ActionHintText { get { return "Simplify Conditional"; } }
    public static string Description { get { return "Resolves this expression to its simplest form."; } }
    public static string Name { get { return "Simplify Expression"; } }
  }

  public static class SplitCallParameters
  {
    public static string ActionHintText { get { return "Split Call Parameters"; } }
    public static string Description { get { return "Splits call parameters into several strings."; } }
    public static string Name { get { return "Split Call Parameters"; } }
  }

  public static class SplitConditionals
  {
    /// <summary>
    /// SplitConditionals has only ActionHintText and Name, both the same literal, and no
    /// Description.
    /// </summary>
    public static string ActionHintText { get { return "Split Conditional"; } }
    public static string Name { get { return "Split Conditional"; } }
  }

  public static class SplitInitializationFromDeclaration
  {
    public static string ActionHintText { get { return "Split Initialization"; } }
    /// <summary>
    /// This is the reverse of MoveInitializationToDeclaration, which joins a declaration with its
    /// first initialization.
    /// </summary>
    public static string Description { get { return "Breaks an initialized declaration for a local variable into a declaration and a separate initialization statement."; } }
    public static string Name { get { return "Split Initialization from Declaration"; } }
  }

  public static class SplitMultivariableDeclaration
  {
    public static string ActionHintText { get { return "Split Multi-Variable Declaration"; } }
    public static string Description { get { return "Splits multi-variable declarations into multiple lines, with a separate declaration for each variable on each line."; } }
    public static string Name { get { return "Split Multi-Variable Declaration"; } }
  }

  public static class SplitString
  {
    /// <summary>
    /// This is the reverse of ConcatenateStrings, which joins string literals back into one.
    /// </summary>
    public static string Description { get { return "Splits a string at the caret into two or three strings, based on the caret position (or a selection) contained within the string."; } }
    public static string Name { get { return "Split String"; } }
  }

  public static class SplitTemporaryVariable
  {
    public static string ActionHintText { get { return "Split Temporary Variable"; } }
    public static string Description { get { return "Splits a local variable which has too many assignments, declaring a new local at the first new assignment following the first reference."; } }
    public static string Name { get { return "Split Temporary Variable"; } }
  }

  public static class SplitUsingStatement
  {
    public static string Description { get { return "Splits a simple using statement into using statements."; } }
    public static string Name { get { return "Split Using Statement"; } }
  }

  public static class SplitWithStatement
  {
    public static string ActionHintText { get { return "Split With Statement"; } }
    /// <summary>
    /// SplitWithStatement alone among the With classes has an ActionHintText, and it equals its
    /// Name.
    /// </summary>
    public static string Description { get { return "Splits active With statement."; } }
    public static string Name { get { return "Split With Statement"; } }
  }

  public static class SurroundWithTag
  {
    public static string Description { get { return "Surrounds the selection with a new tag."; } }
    public static string Name { get { return "Surround with Tag"; } }
  }

  public static class SurroundWithUpdatePanel
  {
    /// <summary>
    /// Three Descriptions cover the general case, the active element and the selection, and one
    /// Name serves all three.
    /// </summary>
    public static string Description { get { return "Surrounds the selected element(s) with a ASP.NET Ajax UpdatePanel."; } }
    public static string DescriptionActiveElement { get { return "Surrounds the active element with an ASP.NET Ajax UpdatePanel"; } }
    public static string DescriptionSelection { get { return "Surrounds the selection with an ASP.NET Ajax UpdatePanel"; } }
    public static string Name { get { return "Surround with UpdatePanel"; } }
  }

  public static class SwitchStatementToConditionals
  {
    public static string Description { get { return "Converts switch statement to conditionals."; } }
    /// <summary>
    /// The Name uses the Case wording of Visual Basic's Select Case, while the class name and
    /// Description say switch.
    /// </summary>
    public static string Name { get { return "Case to Conditional"; } }
  }

  public static class SymbolicRename
  {
    public static string Description { get { return "Renames the symbol and every reference to it."; } }
    public static string Name { get { return "Rename"; } }
  }

  public static class ThrowExceptionsContract
  {
    public static string Description { get { return "Adds guard clauses that throw an exception when a parameter is null."; } }
    public static string Name { get { return "Throw Exceptions"; } }
  }

  public static class ToggleViewState
  {
    public static string ActionHintText { get { return "ToggleViewState"; } }
    /// <summary>
    /// ToggleViewState works on one attribute and ToggleViewStateForAllControls on every control of
    /// the Web Form; both ActionHintTexts are the class names without spaces.
    /// </summary>
    public static string Description { get { return "Adds a ViewState attribute or invert value of existing attribute."; } }
    public static string Name { get { return "Toggle ViewState"; } }
  }

  public static class ToggleViewStateForAllControls
  {
    public static string ActionHintText { get { return "ToggleViewStateForAllControls"; } }
    public static string Description { get { return "Add a ViewState toggle for all controls on the Web Form."; } }
    public static string Name { get { return "Toggle ViewState (all Controls)"; } }
  }

  public static class UseConst
  {
    public static string Description { get { return "Converts macros that declare an alias for a primitive expression into a const declaration."; } }
    public static string Name { get { return "Use Const"; } }
  }

  public static class UseExplicitNotation
  {
    /// <summary>
    /// int? and Nullable&lt;int&gt; name the same type, so this refactoring and UseShortNotation
    /// change only the spelling; the escaped quotes keep both forms quoted in the text.
    /// </summary>
    public static string Description { get { return "Converts a nullable type declaration in short form (e.g. \"int?\") to its more explicit form (e.g., \"Nullable<int>\")."; } }
    public static string Name { get { return "Use Explicit Notation"; } }
  }

  public static class UseIsNullOrEmpty
  {
    public static string Description { get { return "Converts one or more expressions that test a string for null or empty values into a single call to String.IsNullOrEmpty."; } }
    public static string Name { get { return "Use IsNullOrEmpty"; } }
  }

  public static class UseParameterAssertionsContract
  {
    /// <summary>
    /// Unlike ExitMethodContract and ThrowExceptionsContract, this adds assertions rather than
    /// guard clauses that leave the method.
    /// </summary>
    public static string Description { get { return "Adds assertions that the parameters are not null."; } }
    public static string Name { get { return "Assertion"; } }
  }

  public static class UseShortNotation
  {
    /// <summary>
    /// UseShortNotation reverses UseExplicitNotation, with the same two example forms swapped.
    /// </summary>
    public static string Description { get { return "Converts a nullable type declaration in explicit form (e.g. \"Nullable<int>\") to short form (e.g., \"int?\"). "; } }
    public static string Name { get { return "Use Short Notation"; } }
  }

  public static class UseStringBuilder
  {
    public static string Description { get { return "Declares a new StringBuilder."; } }
    public static string Name { get { return "Use StringBuilder"; } }
  }

  public static class UseStringCompare
  {
    public static string Description { get { return "Makes strings comparisan case-insensitive."; } }
    public static string Name { get { return "Use StringCompare"; } }
  }

  public static class UseStringFormat
  {
    public static string Description { get { return "Converts a string composition expression into a String.Format."; } }
    public static string Name { get { return "Use String.Format"; } }
  }

  public static class UseTypedef
  {
    /// <summary>
    /// UseTypedef handles macros that alias a type, while UseConst handles those that alias a
    /// primitive expression.
    /// </summary>
    public static string Description { get { return "Converts macros that declare an alias for a type into a typedef declaration."; } }
    public static string Name { get { return "Use typedef"; } }
  }

  public static class UsingToTryFinally
  {
    public static string Description { get { return "Converts Using to Try/Finally"; } }
    public static string Name { get { return "Using to Try/Finally"; } }
  }

  public static class VisualStudioCSRefactoring
  {
    /// <summary>
    /// This is the only member, and its text is in parentheses: it describes the IDE's own
    /// refactoring rather than one of these.
    /// </summary>
    public static string Description { get { return "(the IDE's own refactoring)"; } }
  }

  public static class WidenScope
  {
    /// <summary>
    /// WidenScope moves the declaration outward within the method, while WidenScopePromoteToField
    /// turns the local into a field; each has its own ActionHintText.
    /// </summary>
    public static string ActionHintText { get { return "Widen Scope"; } }
    public static string Description { get { return "Moves the declaration for this variable outside the current scope block."; } }
    public static string Name { get { return "Widen Scope"; } }
  }

  public static class WidenScopePromoteToField
  {
    public static string ActionHintText { get { return "Promote to Field"; } }
    public static string Description { get { return "Converts a local variable to a field variable."; } }
    public static string Name { get { return "Widen Scope (promote to field)"; } }
  }
}
