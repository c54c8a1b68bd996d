/*
 * Reads the leading Visual Basic modifier keywords off the front of a token queue and records each
 * one on the given declaration element, consuming the tokens as it goes. A fresh AccessSpecifiers
 * object is attached first. Each recognised keyword then sets a flag and a source range on the
 * element and is dequeued. The loop ends at the first token that is not a modifier, which stays at
 * the head of the queue for the caller's next parsing step, or when the queue runs out.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using RalsaBex.VB90;

namespace RalsaBex
{
    public sealed class VBSpecifiersHelper
    {
        /// <summary>
        /// The only other member is static, so the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private VBSpecifiersHelper()
        {
        }

        /// <summary>
        /// Expects the queue to sit on the first possible modifier. If either argument is null the
        /// method returns before the element is touched, so it gets no AccessSpecifiers object.
        /// </summary>
        public static void ParseSpecifiers(TokenQueueBase queue, AccessSpecifiedElement element)
        {
            if (queue == null || element == null) return;

            // Attached before any token is read, so an element whose queue starts with a
            // non-modifier still receives an empty specifier set.
            AccessSpecifiers accessSpecifiers = new AccessSpecifiers();
            element.SetAccessSpecifiers(accessSpecifiers);
            while (queue.Count > 0)
            {
                // Peeks without consuming. Each recognised case dequeues the token itself, so the
                // default branch can leave the stopping token in place.
                Token token = queue.CurrentToken;
                switch (token.Type)
                {
                    case Tokens.Public:
                        // Several visibility keywords in a row each reach SetVisibility in source
                        // order.
                        element.SetVisibility(MemberVisibility.Public, token);
                        queue.Dequeue();
                        break;
                    case Tokens.Protected:
                        element.SetVisibility(MemberVisibility.Protected, token);
                        queue.Dequeue();
                        break;
                    case Tokens.Friend:
                        element.SetVisibility(MemberVisibility.Internal, token);
                        queue.Dequeue();
                        break;
                    case Tokens.Private:
                        element.SetVisibility(MemberVisibility.Private, token);
                        queue.Dequeue();
                        break;
                    // Shared and Static are handled the same way.
                    case Tokens.Shared:
                    case Tokens.Static:
                        element.IsStatic = true;
                        element.SetStaticRange(token);
                        queue.Dequeue();
                        break;
                    // MustOverride always overwrites the range. MustInherit below only sets it
                    // when the element is not yet abstract, so in "MustOverride MustInherit" the
                    // MustOverride range is kept.
                    case Tokens.MustOverride:
                        element.IsAbstract = true;
                        element.SetVirtualOverrideAbstractRange(token);
                        queue.Dequeue();
                        break;
                    case Tokens.MustInherit:
                        if (!element.IsAbstract)
                        {
                            element.IsAbstract = true;
                            element.SetVirtualOverrideAbstractRange(token);
                        }
                        queue.Dequeue();
                        break;
                    case Tokens.ReadOnly:
                        element.IsReadOnly = true;
                        element.SetReadOnlyRange(token);
                        queue.Dequeue();
                        break;
                    case Tokens.Default:
                        element.IsDefault = true;
                        element.SetDefaultRange(token);
                        queue.Dequeue();
                        break;
                    case Tokens.NotOverridable:
                        element.IsSealed = true;
                        element.SetSealedRange(token);
                        queue.Dequeue();
                        break;
                    // Mirrors MustInherit. After NotOverridable has set IsSealed, a following
                    // NotInheritable is consumed without changing the sealed range.
                    case Tokens.NotInheritable:
                        if (!element.IsSealed)
                        {
                            element.IsSealed = true;
                            element.SetSealedRange(token);
                        }
                        queue.Dequeue();
                        break;
                    // Overridable, Overrides and MustOverride all write the same range setter, so
                    // the last of them in the sequence decides the recorded range.
                    case Tokens.Overridable:
                        element.IsVirtual = true;
                        element.SetVirtualOverrideAbstractRange(token);
                        queue.Dequeue();
                        break;
                    case Tokens.Overloads:
                        element.IsOverloads = true;
                        element.SetOverloadsRange(token);
                        queue.Dequeue();
                        break;
                    case Tokens.Overrides:
                        element.IsOverride = true;
                        element.SetVirtualOverrideAbstractRange(token);
                        queue.Dequeue();
                        break;
                    case Tokens.WithEvents:
                        element.IsWithEvents = true;
                        element.SetWithEventsRange(token);
                        queue.Dequeue();
                        break;
                    case Tokens.WriteOnly:
                        element.IsWriteOnly = true;
                        element.SetWriteOnlyRange(token);
                        queue.Dequeue();
                        break;
                    // Dim and Const are consumed with no flag, so scanning continues past them to
                    // further modifiers.
                    case Tokens.Dim:
                        queue.Dequeue();
                        break;
                    case Tokens.Const:
                        queue.Dequeue();
                        break;
                    // Dequeued before the type check, so on an element that is not a
                    // TypeDeclaration the keyword is dropped silently.
                    case Tokens.Partial:
                        queue.Dequeue();
                        if (element is TypeDeclaration)
                        {
                            TypeDeclaration typeDeclaration = (TypeDeclaration)element;
                            typeDeclaration.IsPartial = true;
                        }
                        break;
                    case Tokens.New:
                        element.IsNew = true;
                        element.SetNewRange(token);
                        queue.Dequeue();
                        break;
                    // The first non-modifier ends the scan and is left undequeued.
                    default:
                        return;
                }
            }
        }
    }
}
