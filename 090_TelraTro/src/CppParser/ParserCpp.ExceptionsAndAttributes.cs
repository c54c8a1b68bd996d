/*
 * Holds the recursive-descent productions for generic constraints, catch and except handlers,
 * finally clauses, exception declarations and specifications, and bracketed attribute sections,
 * plus the Parse entry point. Each production checks the lookahead token `la` by its numeric type,
 * consumes tokens with Get or Expect so that `t` is the last consumed token, and calls SynErr with
 * its own code when no alternative matches. Handler and finally nodes wrap their body between
 * OpenContext and CloseContext, and their range grows from the keyword to the closing token. Parse
 * must run first: it wires the scanner and preprocessor, primes `la`, runs Parser and binds
 * comments.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using TelraTro.VariableParametrs;
using TelraTro.CppScanner;
using TelraTro.CppCompileUnit;


using TelraTro.NewPreprocessor;

using Attribute = DevExpress.SolriNex.StructuralParser.Attribute;

namespace TelraTro.CppParser
{
	public partial class ParserCpp : CppParserBase
	{
		/// <summary>
		/// Any token that is neither a stand-alone class modifier nor 175 is read as a type, so the
		/// 219, 220, 217 and 218 branches are reached only when IsStandAloneClassModifier is true;
		/// result stays null if TypeId yields no type.
		/// </summary>
		private void ConstraintItem (out TypeParameterConstraint result) {
			result = null;
			TypeReferenceExpression nameReferenceExpression = null; 
			Token startItem = la; 
			if (!IsStandAloneClassModifier() && la.Type != 175) {
				TypeId(out nameReferenceExpression);
				if (nameReferenceExpression != null) { 
					result = new NamedTypeParameterConstraint(nameReferenceExpression);
					result.SetRange(nameReferenceExpression.Range);
				} 
				
			} else if (la.Type == 219) {
				Get();
				result = new ClassTypeParameterConstraint(t.Value, t.Range);
				
			} else if (la.Type == 220) {
				Get();
				result = new StructTypeParameterConstraint(t.Value, t.Range);
				
			} else if (la.Type == 217) {
				Get();
				result = new ValueClassTypeParameterConstraint(t.Value, t.Range);
				
			} else if (la.Type == 218) {
				Get();
				result = new ValueStructTypeParameterConstraint(t.Value, t.Range);
				
			} else if (la.Type == 175) {
				Get();
				Expect(12);
				Expect(13);
				// The range runs from the first constraint token through the closing parenthesis,
				// not just the keyword.
				result = new NewTypeParameterConstraint("gcnew()", GetRange(startItem, t));
				
			} else SynErr(355);
		}
		
		/// <summary>
		/// Both branches first set the node's range to the keyword token and widen it to the last
		/// body token after CloseContext.
		/// </summary>
		private void Handler (
		) {
			Expression expr = null; 
			if (la.Type == 91) {
				Get();
				Catch c = new Catch(); 
				c.SetRange(t.Range); 
				OpenContext(c); 
				
				Expect(12);
				ExceptionDeclaration();
				Expect(13);
				CompoundStatement();
				CloseContext();
				c.SetRange(GetRange(c, t)); 
				
			} else if (la.Type == 59) {
				Get();
				Except ex = new Except(); 
				ex.SetRange(t.Range); 
				OpenContext(ex); 
				
				Expect(12);
				Expression(out expr);
				// A null expression is not stored, so the except node keeps a null
				// ExceptionExpression.
				if (expr != null) { 
					ex.ExceptionExpression = expr; 
					AddDetailNode(expr); 
				} 
				
				Expect(13);
				CompoundStatement();
				CloseContext();
				ex.SetRange(GetRange(ex, t)); 
				
			} else SynErr(356);
		}
		
		private void FinallyClause() {
			// The clause keyword may arrive either as an identifier or as token 77; in both cases
			// the Finally range starts at that consumed token.
			if (StartOf(8)) {
				Identifier();
			} else if (la.Type == 77) {
				Get();
			} else SynErr(357);
			Finally f = new Finally(); 
			f.SetRange(t.Range); 
			OpenContext(f); 
			
			CompoundStatement();
			// Here the range is widened before CloseContext, the reverse of the order used in
			// Handler.
			f.SetRange(GetRange(f, t)); 
			CloseContext();
			
		}
		
		/// <summary>
		/// Produces either a named variable, a bare type as a detail node, or token 173 recorded by
		/// its text as an element reference.
		/// </summary>
		private void ExceptionDeclaration() {
			Expression name = null; 
			TypeReferenceExpression type = null; 
			CppDeclarator declarator = new CppDeclarator(); 
			TypeReferenceExpression fullType = null; 
			if (StartOf(16)) {
				TypeSpecifierSeq(out type);
				if (StartOf(81)) {
					if (StartOf(55)) {
						// A clone is used so the declarator's changes build fullType while `type`
						// still anchors the variable's start range below.
						fullType = type.Clone() as TypeReferenceExpression; 
						declarator.FullName = fullType.Name; 
						
						Declarator(ref declarator, out name);
						if (name != null) { 
							fullType = GetFullType(declarator, fullType); 
							BaseVariable var = CreatorVariable(
								declarator, fullType,
								declarator.FullName.Trim(), name, 
								null, SourceRange.Empty
							); 
							var.SetRange(GetRange(type, t)); 
							// A pending storage-class range is merged into the variable and then
							// cleared so it cannot widen a later declaration.
							if (StorageClassRange != SourceRange.Empty) { 
								var.SetRange(
									SourceRange.Union(var.Range, StorageClassRange)
								); 
								
								StorageClassRange = SourceRange.Empty; 
							} 
							var.NameRange = name.NameRange; 
							AddDetailNode(var);
						} 
						
					} else {
						AbstractDeclarator(ref type);
					}
				}
				// Name is null when no declarator follows, when an abstract declarator is used, or
				// when Declarator produced no name; the type alone is then recorded.
				if (name == null) {
					AddDetailNode(type);
					
				}
				
			} else if (la.Type == 173) {
				Get();
				ElementReferenceExpression dots = new ElementReferenceExpression(t.Value);
				dots.SetRange(t.Range); 
				AddDetailNode(dots); 
				
			} else SynErr(358);
		}
		
		private void ExceptionSpecificationParam(out TypeReferenceExpression result) {
			result = null; 
			if (StartOf(16)) {
				TypeId(out result);
			} else if (la.Type == 173) {
				// Token 173 becomes a type reference named by the token's own text.
				Get();
				result = new TypeReferenceExpression(t.Value, t.Range); 
				
			} else SynErr(359);
		}
		
		private void AttributeSection(
			out CppAttributeSection result
		) {
			result = new CppAttributeSection(); 
			// The range starts at the opening token and is extended to the closing token at the
			// end.
			result.SetRange(la.Range);  
			
			Expect(8);
			// Tokens that cannot start a target or attribute are skipped one by one, each
			// reporting error 360.
			while (!StartOf(82)) {
				SynErr(360); Get();
			}
			if (StartOf(83)) {
				AttributeTargetSpecifier(result);
			}
			AttributeList(result);
			// Stray tokens before the closing token 9 are skipped with error 361, stopping at end
			// of input (type 0) so the loop cannot run forever.
			while (la.Type != 0 && la.Type != 9) {
				SynErr(361); Get();
			}
			Expect(9);
			result.SetRange(GetRange(result, t));
		}
		
		private void AttributeTargetSpecifier(
			CppAttributeSection section
		) {
			// Each target keyword maps to one AttributeTargetType; token 16 is still expected
			// after an unknown target.
			switch (la.Type) {
			case 97: {
				Get();
				section.TargetType = AttributeTargetType.Event; 
				break;
			}
			case 103: {
				Get();
				section.TargetType = AttributeTargetType.Return; 
				break;
			}
			case 183: {
				Get();
				section.TargetType = AttributeTargetType.Delegate; 
				break;
			}
			case 230: {
				Get();
				section.TargetType = AttributeTargetType.Parameter; 
				break;
			}
			case 227: {
				Get();
				section.TargetType = AttributeTargetType.Module; 
				break;
			}
			case 181: {
				Get();
				section.TargetType = AttributeTargetType.Type; 
				break;
			}
			case 229: {
				Get();
				section.TargetType = AttributeTargetType.Field; 
				break;
			}
			case 226: {
				Get();
				section.TargetType = AttributeTargetType.Property; 
				break;
			}
			case 228: {
				Get();
				section.TargetType = AttributeTargetType.Method; 
				break;
			}
			case 225: {
				Get();
				section.TargetType = AttributeTargetType.Assembly; 
				break;
			}
			case 55: {
				Get();
				section.TargetType = AttributeTargetType.Clr; 
				break;
			}
			case 231: {
				Get();
				section.TargetType = AttributeTargetType.TypeFile; 
				break;
			}
			case 57: {
				Get();
				section.TargetType = AttributeTargetType.All; 
				break;
			}
			default: SynErr(362); break;
			}
			Expect(16);
		}
		
		/// <summary>
		/// Reads one or more attributes separated by token 7, storing each in the collection and as
		/// a detail node.
		/// </summary>
		private void AttributeList(
			CppAttributeSection section
		) {
			Attribute attribute; 
			
			Attribute(out attribute);
			section.AttributeCollection.Add(attribute); 
			section.AddDetailNode(attribute); 
			
			while (la.Type == 7) {
				Get();
				Attribute(out attribute);
				section.AttributeCollection.Add(attribute); 
				section.AddDetailNode(attribute); 
				
			}
		}
		
		private void Attribute(out Attribute result) {
			Expression arg = null; 
			Expression argument = null; 
			
			result = new Attribute();
			// The uuid name is matched by its text; its value comes from the scanner's GetUUID and
			// is wrapped as a string literal, then an empty parenthesis pair is expected.
			if (la.Value == "uuid") {
				Identifier();
				result.Name = t.Value; 
				result.SetRange(t.Range); 
				Token uuidValue = this.CppScanner.GetUUID(); 
				Expression uuidStr = GetPrimitiveForStringLiteral(uuidValue.Value, uuidValue.Range); 
				
				result.AddDetailNode(uuidStr); 
				Expect(12);
				Expect(13);
				
			} else if (StartOf(84)) {
				// An id expression gives the name and, for reference expressions, the qualifier;
				// otherwise a keyword token serves as the name.
				if (StartOf(13)) {
					IdExpression(out arg);
					if (arg != null) { 
						result.Name = arg.Name; 
						ReferenceExpressionBase r = arg as ReferenceExpressionBase;  
						if (r != null) { 
							Expression q = r.Qualifier;  
							result.Qualifier = q; 
						} 
						
						result.SetRange(arg.Range); 
					} 
					
				} else {
					AttributeKeywordName();
					result.Name = t.Value; 
					result.SetRange(t.Range); 
					
				}
				// The argument list is optional; null arguments are dropped rather than added.
				if (la.Type == 12) {
					Get();
					AssignmentExpression(out argument);
					if (argument != null && result != null) {
						result.Arguments.Add(argument); 
						result.AddDetailNode(argument); 
					}
					
					while (la.Type == 7) {
						Get();
						AssignmentExpression(out argument);
						if (argument != null && result != null) {
							result.Arguments.Add(argument); 
							result.AddDetailNode(argument); 
						}
						
					}
					Expect(13);
				}
				result.SetRange(GetRange(result, t)); 
				
			} else SynErr(363);
		}
		
		/// <summary>
		/// Lets keyword tokens of the listed types act as attribute names; any other type reports
		/// error 364 without consuming.
		/// </summary>
		private void AttributeKeywordName() {
			switch (la.Type) {
			case 119: case 185:
			case 54: case 55: case 56: case 57: case 58: case 59: case 60: case 61: case 62: case 63:
			case 64: case 65: case 66: case 67: case 68: case 69: case 70: case 71: case 72: case 73:
			case 74: case 75: case 76: case 77: case 78: case 79: case 80: case 81: case 82: case 83:
			case 84: case 85: case 86: case 87: case 88: case 89: case 90: case 91: case 92: case 93:
			case 94: case 95: case 96: case 97: case 98: case 99: case 100: case 101: case 102: case 103:
			case 104: case 105: case 106: case 107: case 108: case 109: case 110: case 111: case 112: case 113:
			case 114: case 115: case 116: case 117: case 118:
			case 120: case 121: case 122: case 123: case 124: case 125: case 126: case 127: case 128: case 129:
			case 130: case 131: case 132: case 133: case 134: case 135: case 136: case 137: case 138: case 139:
			case 140: case 141: case 142: case 143: case 144: case 145:
			case 164: case 169: case 171: case 172: case 174: case 175: case 176:
			case 178: case 179: case 180: case 181: case 182: case 183: case 184:
			case 186: case 187: case 188: case 189: case 190: case 191: case 192: case 193: case 194: case 195:
			case 196: case 197: case 198: case 199: case 200: case 201: case 202: case 203: case 204: case 205:
			case 206: case 207: case 208: case 209: case 210: case 211: {
				Get();
				break;
			}
			default: SynErr(364); break;
			}
		}
		
		private void Parse (
			CompileUnit unit, CppScanner.Scanner scanner
		) {
			this.scanner = scanner; 
			_Preprocessor = new NewCppPreprocessor(unit, _FileName); 
			_Preprocessor.IncludeStack = IncludeFileStack; 
			if (RootNode is SourceFile ) { 
				_Preprocessor.CppSourceFile = (SourceFile)RootNode; 
			} 
			// While include files are parsed, the scanner is told to skip adding comments.
			if (_IncludeFilesParsing) { 
				this.CppScanner.ShouldSkipCommentAdding = true; 
			} 
			
			

// A blank token primes `la` so the first Get shifts it into `t` and loads the real first token.
la = new CppToken();
la.Value = "";
Get();
Parser();
// Comments are bound only after the whole tree is built, then the context end is set to the last
// consumed token before end of input is expected.
BindComments(); 
SetContextEnd(t.Range.End); 

Expect(0);
		}
	}
}
