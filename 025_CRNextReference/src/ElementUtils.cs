/*
 * Turns parsed source elements into name ranges, each tied to the file it sits in. GetNameRanges
 * and AddNameRanges visit every file an element spans, and GetNameRange chooses which range to
 * report for each file. For a method call it uses the call's Source, for a destructor it shifts
 * the range past its first character, and otherwise it uses the element itself. It can then drop
 * ranges that lie inside a macro. GetDeclaration tries alias resolution before the element's own
 * declaration, and GetBaseMemberDeclaration walks an override back to its base member.
 */
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Runtime.CompilerServices;

namespace CR_NextReference
{
	public class ElementUtils
	{
		/// <summary>
		/// The private constructor stops instances from being created, since every member is
		/// static.
		/// </summary>
		private ElementUtils()
		{
		}

		/// <summary>
		/// Pairs NameRanges[partNumber] with Files[partNumber]. It returns null when the element is
		/// null, has no name ranges, or partNumber is past the last name range.
		/// </summary>
		static FileSourceRange GetFileSourceRange(IElement element, int partNumber)
		{
			if (element == null)
				return null;

			if (element.NameRanges == null || partNumber >= element.NameRanges.Count)
				return null;

			SourceRange range = (SourceRange)element.NameRanges[partNumber];
			NamespaceReference nsref;
			// For an aliased namespace reference, the alias's own name range replaces the listed
			// name range.
			if (element is NamespaceReference)
			{
				nsref = (NamespaceReference)element;
				if (nsref.IsAlias)
				{
					range = nsref.AliasNameRange;
				}
			}
			ISourceFile file = element.Files[partNumber];
			return new FileSourceRange((SourceFile)file, range);
		}

		static bool IsRangeInMacro(FileSourceRange range)
		{
			if (range == null)
				return false;

			MacroInfo info = SourceModelUtils.GetMacroInfo(range.File, range.Range);
			return info != null;
		}

		static bool IsDestructor(IElement element)
		{
			if (element == null)
				return false;

			if (element is IMethodElement || element is IMethodPrototypeElement)
			{
				if (element.Name != null)
					return element.Name.StartsWith("~");
			}

			return false;
		}

		/// <summary>
		/// Moves the start one position right and keeps the end, so a start offset of 4 becomes 5.
		/// This leaves the leading "~" out of the name range.
		/// </summary>
		static FileSourceRange CorrectDestructorRange(FileSourceRange range)
		{
			if (range == null)
				return null;

			SourceRange sr = range.Range;
			sr = new SourceRange(sr.Start.Line, (sr.Start.Offset + 1), sr.End.Line, sr.End.Offset);
			return new FileSourceRange(range.File, sr);
		}

		static FileSourceRange GetNameRange(IElement element, int partNumber, bool getMacroRanges)
		{
			FileSourceRange range = null;

			// For method calls, the range comes from the call's Source element rather than the
			// call itself. If Source is null, the range stays null.
			if (element is IMethodCallExpression)
			{
				IMethodCallExpression mce = (IMethodCallExpression)element;
				if (mce.Source != null)
				{
					range = GetFileSourceRange(mce.Source, partNumber);
				}
			}
			else
				if (element is IMethodCallStatement)
			{
				IMethodCallStatement mcs = (IMethodCallStatement)element;
				if (mcs.Source != null)
				{
					range = GetFileSourceRange(mcs.Source, partNumber);
				}
			}
			else if (IsDestructor(element))
			{
				FileSourceRange r = GetFileSourceRange(element, partNumber);
				if (r != null)
					range = CorrectDestructorRange(r);
			}
			else
			{
				range = GetFileSourceRange(element, partNumber);
			}

			// A null range passes through unchanged, because IsRangeInMacro returns false for
			// null.
			if (!getMacroRanges && IsRangeInMacro(range))
				return null;

			return range;
		}

		static IElement GetAliasDeclaration(LanguageElement active)
		{
			if (active == null)
				return null;

			SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
			// ResolveAliases is switched on only for this lookup. The finally block restores the
			// previous value even if the lookup throws.
			bool oldOption = resolver.Options.ResolveAliases;
			resolver.Options.ResolveAliases = true;
			try
			{
				// The "as" cast makes any declaration that is not an alias come back as null, so
				// GetDeclaration falls through to the element's own declaration.
				return resolver.FindFirstElementDeclaration(active) as IAliasDeclaration;
			}
			finally
			{
				resolver.Options.ResolveAliases = oldOption;
			}
		}

		/// <summary>
		/// What the element declares or refers to; an alias refers to its own declaration.
		/// </summary>
		public static IElement GetDeclaration(LanguageElement element)
		{
			if (element == null)
				return null;
			IElement alias = GetAliasDeclaration(element);
			if (alias != null)
				return alias;
			return element.GetDeclaration();
		}

		public static void AddNameRanges(FileSourceRangeCollection coll, IElement element, bool getMacroRanges)
		{
			if (coll == null || element == null)
				return;

			if (element.Files == null)
				return;

			FileSourceRange range = null;
			int count = element.Files.Count;
			// Each file's name range gets call-source handling, destructor correction and macro
			// filtering.
			if (count == 1)
			{
				range = GetNameRange(element, 0, getMacroRanges);
				if (range != null)
					coll.Add(range);
			}
			else
			{
				for (int i = 0; i < count; i++)
				{
					range = GetNameRange(element, i, getMacroRanges);
					if (range != null)
						coll.Add(range);
				}
			}
		}

		/// <summary>
		/// Elements are handled in collection order, and null entries are skipped by the
		/// single-element overload.
		/// </summary>
		public static void AddNameRanges(FileSourceRangeCollection coll, IElementCollection elements, bool getMacroRanges)
		{
			if (coll == null || elements == null)
				return;

			int count = elements.Count;
			for (int i = 0; i < count; i++)
			{
				AddNameRanges(coll, elements[i], getMacroRanges);
			}
		}

		/// <summary>
		/// Returns null for a null element or one with no Files. Otherwise it returns a collection,
		/// which may be empty when every range was filtered out.
		/// </summary>
		public static FileSourceRangeCollection GetNameRanges(IElement element, bool getMacroRanges)
		{
			if (element == null || element.Files == null)
				return null;

			FileSourceRangeCollection nameRegions = new FileSourceRangeCollection();
			AddNameRanges(nameRegions, element, getMacroRanges);
			return nameRegions;
		}

		public static FileSourceRangeCollection GetNameRanges(IElementCollection elements, bool getMacroRanges)
		{
			if (elements == null)
				return null;

			FileSourceRangeCollection nameRegions = new FileSourceRangeCollection();
			AddNameRanges(nameRegions, elements, getMacroRanges);
			return nameRegions;
		}

		/// <summary>
		/// A member that is not an override is returned as is. For an override, a new resolver with
		/// default options looks up the base member, and the member itself is the fallback when
		/// none is found.
		/// </summary>
		public static IMemberElement GetBaseMemberDeclaration(IMemberElement member)
		{
			if (!member.IsOverride)
				return member;

			SourceTreeResolverOptions options = new SourceTreeResolverOptions();
			SourceTreeResolver resolver = new SourceTreeResolver(options);
			IMemberElement redeclaredMember = resolver.GetBaseMember(member);
			if (redeclaredMember != null)
				return redeclaredMember;

			return member;
		}
	}
}
